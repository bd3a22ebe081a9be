// QuavilorUI's example: one use of each of the library's parts on the phone platform
// stand-in, each run on the UI loop, printing what happened.
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using PhoneStub;
using Quavilor.UI;
using Quavilor.UI.Controls;
using Quavilor.UI.Effects;
using Quavilor.UI.ValueConverters;

new Application(); // seeds the phone theme resources (the dark theme)
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; // numbers print, and the converter converts, the invariant way

// A page's title and content turned in and out, then slid in from below.
Border title = new Border { Projection = new PlaneProjection() }, content = new Border { Projection = new PlaneProjection() };
// Both borders get a PlaneProjection before the storyboard is built; BottomUp below reuses the
// same two borders, so it starts from whatever state TurnPage's Leave left on them.
StoryboardPage page = StoryboardPage.CreateStoryboardPage_TurnPage(title, content);
int entered = 0;
// Counted rather than printed, so the line after the double Enter can report how many Entered
// events the two calls produced.
page.Entered += (s, e) => entered++;
// Printed from inside Leaved, so this line appears only if the event is raised while Ui pumps
// after Leave.
page.Leaved += (s, e) => Say("TurnPage Leave: Leaved; title Opacity {0}, RotationY {1}", title.Opacity, P(title).RotationY);
Ui(page.Init);
Say("TurnPage Init: title Opacity {0}, RotationY {1}", title.Opacity, P(title).RotationY);
// Both calls run in one UI action, before any pumping, so the second call comes while the first
// has only just started.
Ui(() => { page.Enter(); page.Enter(); });
Say("TurnPage Enter twice: Entered raised {0} time(s); title Opacity {1}, RotationY {2}", entered, title.Opacity, P(title).RotationY);
Ui(page.Leave);
StoryboardPage bottomUp = StoryboardPage.CreateStoryboardPage_BottomUp(title, content);
// BottomUp reports from its Entered handler, so its line prints only if the event is raised during
// the pump after Enter(0).
bottomUp.Entered += (s, e) => Say("BottomUp Enter: Entered; content TranslateY {0}, Opacity {1}", T(content).TranslateY, content.Opacity);
Ui(bottomUp.Init);
Say("BottomUp Init: content TranslateY {0}, Opacity {1}", T(content).TranslateY, content.Opacity);
Ui(() => bottomUp.Enter(0));

// One element shown and hidden one way after another; a call while one runs is ignored.
Border box = new Border();
StoryboardSingle single = new StoryboardSingle(box);
// ShowSingle empties this before each step, so each printed line lists only that step's completion
// events, each with a leading space, e.g. " DisappearCompleted".
string events = "";
single.DisappearCompleted += (s, e) => events += " DisappearCompleted";
single.AppearCompleted += (s, e) => events += " AppearCompleted";
// The steps share one box, and each starts from the state the step before it left; each line
// prints the property that step's animation changes.
ShowSingle("DisappearMoveOut (+ DisappearOpacity while it runs)", () => { single.DisappearMoveOut(); single.DisappearOpacity(); }, () => "Opacity " + box.Opacity + ", " + box.Visibility);
ShowSingle("AppearMoveIn(Left)", () => single.AppearMoveIn(StoryboardSingle.BeginPosition.Left), () => "Opacity " + box.Opacity);
ShowSingle("DisappearMoveOut", () => single.DisappearMoveOut(), () => "Opacity " + box.Opacity);
ShowSingle("AppearMoveIn(Right)", () => single.AppearMoveIn(StoryboardSingle.BeginPosition.Right), () => "Opacity " + box.Opacity);
ShowSingle("DisappearZAxis", () => single.DisappearZAxis(), () => "ScaleX " + T(box).ScaleX);
ShowSingle("AppearZAxis", () => single.AppearZAxis(), () => "ScaleX " + T(box).ScaleX);
ShowSingle("DisappearOpacity", () => single.DisappearOpacity(), () => "Opacity " + box.Opacity + ", " + box.Visibility);
ShowSingle("AppearOpacity", () => single.AppearOpacity(), () => "Opacity " + box.Opacity + ", " + box.Visibility);
ShowSingle("DisappearRotateX", () => single.DisappearRotateX(), () => "RotationX " + P(box).RotationX);
ShowSingle("AppearRotateX", () => single.AppearRotateX(), () => "RotationX " + P(box).RotationX);
ShowSingle("DisappearRotateZ(Clockwise90, 0.5)", () => single.DisappearRotateZ(RotateDirection.Clockwise90, 0.5), () => "RotationZ " + P(box).RotationZ + ", Opacity " + box.Opacity);

// Two rows swapped; a layout turned with the page.
Border upper = new Border(), lower = new Border();
StoryboardDouble swap = new StoryboardDouble(upper, lower, 96);
PlaneProjection moved = null;
swap.ChangeUpDownCompleted += (s, e) => Say("ChangeUpDown: ChangeUpDownCompleted; upper moved GlobalOffsetY {0}, projection put back: {1}", moved.GlobalOffsetY, upper.Projection == null);
Ui(() => { swap.ChangeUpDown(); moved = P(upper); });
Border layout = new Border();
StoryboardOrientation orientation = new StoryboardOrientation(layout) { OldOrientaion = PageOrientation.Portrait };
// Rotate must assign its out argument before returning, so once it returns the value that
// RotateCompleted prints is Rotate's, not this initial true.
bool callBase = true;
orientation.RotateCompleted += (s, e) => Say("Rotate(Landscape): RotateCompleted; RotationZ {0}, Opacity {1}, caller's own handling needed: {2}", P(layout).RotationZ, layout.Opacity, callBase);
Ui(() => orientation.Rotate(PageOrientation.Landscape, out callBase));

// The combo box.
ComboBox combo = new ComboBox();
// FindName gives null for a name it does not find, and the cast passes that null on, so a renamed
// part fails at its first use, not here.
Button button = (Button)combo.FindName("button");
ListBox list = (ListBox)combo.FindName("listbox");
int changed = 0;
combo.SelectionChanged += (s, e) => changed++;
Ui(() => combo.ItemsSource = new[] { "GPRS", "MMS", "Wi-Fi" });
Say("ItemsSource: {0} items, shows \"{1}\", SelectionChanged raised {2} time(s)", list.Items.Count, button.Content, changed);
// Shell.Click does not go through Ui, so the tap is followed by its own 300 ms pump before the
// heights are read.
Shell.Click(button);
Shell.Pump(300);
Say("button tapped: list {0} and {1} high, the combo {2} high", list.Visibility, list.Height, combo.ActualHeight);
// Index 2 is "Wi-Fi" among the items set above; the print after the pump shows what the button
// displays once that item is both selected and touched.
Shell.Run(() => list.SelectedIndex = 2);
Shell.Touch((UIElement)list.ItemContainerGenerator.ContainerFromIndex(2));
Shell.Pump(300);
Say("item 2 chosen: list {0}, the combo {1} high, button shows \"{2}\", SelectionChanged raised {3} time(s)", list.Visibility, combo.ActualHeight, button.Content, changed);

// The image button under the dark theme.
ImageButton imageButton = new ImageButton();
ImageButtonBase inner = (ImageButtonBase)imageButton.FindName("imgBtn");
Ui(() =>
{
    // Both images are set; under the dark theme seeded at start, the next line shows which of the
    // two the inner button holds.
    imageButton.NormalImage = new BitmapImage(new Uri("/Images/dark.png", UriKind.Relative));
    imageButton.LightNormalImage = new BitmapImage(new Uri("/Images/light.png", UriKind.Relative));
});
// The comparison shows whether Click reaches this handler with the inner button, not the
// ImageButton, as its sender.
imageButton.Click += (s, e) => Say("inner button tapped: Click reached the handler (sender is the inner button: {0})", s == inner);
Say("images set: the inner button shows {0}", ((BitmapImage)inner.NormalImage).UriSource);
Shell.Click(inner);

// The loading control.
LoadingControl loading = new LoadingControl();
Panel panel = (Panel)loading.FindName("panel");
// A second Start in the same action: counting the ProgressBar children afterwards shows whether it
// added another bar.
Ui(() => { loading.Start(); loading.Start(); });
// as gives null for a first child that is not a ProgressBar, which the bar != null test covers;
// the Style is compared by reference with the resource.
ProgressBar bar = panel.Children[0] as ProgressBar;
Say("Start twice: {0}, {1} progress bar(s), styled PerformanceProgressBar: {2}", ((UIElement)loading.FindName("Loading")).Visibility,
    panel.Children.OfType<ProgressBar>().Count(), bar != null && bar.Style == loading.Resources["PerformanceProgressBar"]);
Ui(() => { loading.Stop(); loading.TextVisible = false; });
Say("Stop, TextVisible false: {0}, {1} progress bar(s), label {2}", ((UIElement)loading.FindName("Loading")).Visibility,
    panel.Children.OfType<ProgressBar>().Count(), ((UIElement)loading.FindName("tbLabel")).Visibility);

// The multi selector, single and multiple selection.
foreach (SelectionMode mode in new[] { SelectionMode.Single, SelectionMode.Multiple })
{
    // disappeared is declared inside the loop, so each mode's count starts at 0.
    MultiSelector selector = new MultiSelector { SelectionMode = mode, Height = 270 };
    int disappeared = 0;
    selector.DisappearAnimationCompleted += (s, e) => disappeared++;
    Ui(() =>
    {
        foreach (string item in new[] { "Internet", "MMS", "Office", "Home", "Roaming", "Test" })
            selector.Items.Add(item);
        // Run inside the UI action so that the item containers exist when ContainerFromItem looks
        // them up below; a container not yet generated would come back null.
        selector.UpdateLayout();
    });
    ListBoxItem[] items = selector.Items.Cast<object>().Select(i => (ListBoxItem)selector.ItemContainerGenerator.ContainerFromItem(i)).ToArray();
    // The second part lists the indexes of the items that have a Projection, joined by commas,
    // e.g. "0,1,2" when only the first three have one.
    Say("{0}: checkboxes {1}; first layout turned in items {2}", mode,
        VisualTreeHelper.GetChild(items[0], 0) is Panel row && row.Children.OfType<CheckBox>().Any(),
        string.Join(",", Enumerable.Range(0, items.Length).Where(i => items[i].Projection != null)));
    Ui(selector.DisappearAnimation);
    Say("{0} DisappearAnimation: DisappearAnimationCompleted raised {1} time(s); item 0 RotationX {2}", mode, disappeared, P(items[0]).RotationX);
}

// The helpers.
ListBox plain = new ListBox();
plain.UpdateLayout();
Say("ThemeHelper.IsDarkTheme: {0}; GetScrollViewer: {1} \"{2}\"", ThemeHelper.IsDarkTheme(), VisualTreeHelperEx.GetScrollViewer(plain).GetType().Name, VisualTreeHelperEx.GetScrollViewer(plain).Name);
AddNumberSeperatorConverter converter = new AddNumberSeperatorConverter();
// Each input is converted with the invariant culture and printed as "input -> result", all on one
// line.
Say("AddNumberSeperatorConverter: {0}", string.Join(", ", new[] { "1234567", "12.5", "abc" }.Select(v => v + " -> " + converter.Convert(v, typeof(string), null, CultureInfo.InvariantCulture))));

// Shares the events string with the handlers above: it empties it, runs the step through Ui, then
// prints the events raised and the state read after the pump.
void ShowSingle(string name, Action start, Func<string> state)
{
    events = "";
    Ui(start);
    Say("{0}:{1}; {2}", name, events, state());
}

// Static, so it captures nothing; the action goes through Shell.Run, and the pump that follows
// lets the state printed afterwards reflect the animation.
static void Ui(Action action)
{
    Shell.Run(action);
    Shell.Pump(550); // the longest animation here is 0.5 s
}

static void Say(string format, params object[] args) => Console.WriteLine(format, args);
static PlaneProjection P(UIElement element) => element.GetPlaneProjection();
static CompositeTransform T(UIElement element) => element.GetCompositeTransform();
