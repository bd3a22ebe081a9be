// QuavilorUI's example: one use of each of the library's jobs (L1-L8) on the phone platform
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
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; // numbers print, and L8 converts, the invariant way

// L1: a page's title and content turned in and out, then slid in from below.
Border title = new Border { Projection = new PlaneProjection() }, content = new Border { Projection = new PlaneProjection() };
StoryboardPage page = StoryboardPage.CreateStoryboardPage_TurnPage(title, content);
int entered = 0;
page.Entered += (s, e) => entered++;
page.Leaved += (s, e) => Say("L1 TurnPage Leave: Leaved; title Opacity {0}, RotationY {1}", title.Opacity, P(title).RotationY);
Ui(page.Init);
Say("L1 TurnPage Init: title Opacity {0}, RotationY {1}", title.Opacity, P(title).RotationY);
Ui(() => { page.Enter(); page.Enter(); });
Say("L1 TurnPage Enter twice: Entered raised {0} time(s); title Opacity {1}, RotationY {2}", entered, title.Opacity, P(title).RotationY);
Ui(page.Leave);
StoryboardPage bottomUp = StoryboardPage.CreateStoryboardPage_BottomUp(title, content);
bottomUp.Entered += (s, e) => Say("L1 BottomUp Enter: Entered; content TranslateY {0}, Opacity {1}", T(content).TranslateY, content.Opacity);
Ui(bottomUp.Init);
Say("L1 BottomUp Init: content TranslateY {0}, Opacity {1}", T(content).TranslateY, content.Opacity);
Ui(() => bottomUp.Enter(0));

// L2: one element shown and hidden one way after another; a call while one runs is ignored.
Border box = new Border();
StoryboardSingle single = new StoryboardSingle(box);
string events = "";
single.DisappearCompleted += (s, e) => events += " DisappearCompleted";
single.AppearCompleted += (s, e) => events += " AppearCompleted";
L2("DisappearMoveOut (+ DisappearOpacity while it runs)", () => { single.DisappearMoveOut(); single.DisappearOpacity(); }, () => "Opacity " + box.Opacity + ", " + box.Visibility);
L2("AppearMoveIn(Left)", () => single.AppearMoveIn(StoryboardSingle.BeginPosition.Left), () => "Opacity " + box.Opacity);
L2("DisappearMoveOut", () => single.DisappearMoveOut(), () => "Opacity " + box.Opacity);
L2("AppearMoveIn(Right)", () => single.AppearMoveIn(StoryboardSingle.BeginPosition.Right), () => "Opacity " + box.Opacity);
L2("DisappearZAxis", () => single.DisappearZAxis(), () => "ScaleX " + T(box).ScaleX);
L2("AppearZAxis", () => single.AppearZAxis(), () => "ScaleX " + T(box).ScaleX);
L2("DisappearOpacity", () => single.DisappearOpacity(), () => "Opacity " + box.Opacity + ", " + box.Visibility);
L2("AppearOpacity", () => single.AppearOpacity(), () => "Opacity " + box.Opacity + ", " + box.Visibility);
L2("DisappearRotateX", () => single.DisappearRotateX(), () => "RotationX " + P(box).RotationX);
L2("AppearRotateX", () => single.AppearRotateX(), () => "RotationX " + P(box).RotationX);
L2("DisappearRotateZ(Clockwise90, 0.5)", () => single.DisappearRotateZ(RotateDirection.Clockwise90, 0.5), () => "RotationZ " + P(box).RotationZ + ", Opacity " + box.Opacity);

// L3: two rows swapped; a layout turned with the page.
Border upper = new Border(), lower = new Border();
StoryboardDouble swap = new StoryboardDouble(upper, lower, 96);
PlaneProjection moved = null;
swap.ChangeUpDownCompleted += (s, e) => Say("L3 ChangeUpDown: ChangeUpDownCompleted; upper moved GlobalOffsetY {0}, projection put back: {1}", moved.GlobalOffsetY, upper.Projection == null);
Ui(() => { swap.ChangeUpDown(); moved = P(upper); });
Border layout = new Border();
StoryboardOrientation orientation = new StoryboardOrientation(layout) { OldOrientaion = PageOrientation.Portrait };
bool callBase = true;
orientation.RotateCompleted += (s, e) => Say("L3 Rotate(Landscape): RotateCompleted; RotationZ {0}, Opacity {1}, caller's own handling needed: {2}", P(layout).RotationZ, layout.Opacity, callBase);
Ui(() => orientation.Rotate(PageOrientation.Landscape, out callBase));

// L4: the combo box.
ComboBox combo = new ComboBox();
Button button = (Button)combo.FindName("button");
ListBox list = (ListBox)combo.FindName("listbox");
int changed = 0;
combo.SelectionChanged += (s, e) => changed++;
Ui(() => combo.ItemsSource = new[] { "GPRS", "MMS", "Wi-Fi" });
Say("L4 ItemsSource: {0} items, shows \"{1}\", SelectionChanged raised {2} time(s)", list.Items.Count, button.Content, changed);
Shell.Click(button);
Shell.Pump(300);
Say("L4 button tapped: list {0} and {1} high, the combo {2} high", list.Visibility, list.Height, combo.ActualHeight);
Shell.Run(() => list.SelectedIndex = 2);
Shell.Touch((UIElement)list.ItemContainerGenerator.ContainerFromIndex(2));
Shell.Pump(300);
Say("L4 item 2 chosen: list {0}, the combo {1} high, button shows \"{2}\", SelectionChanged raised {3} time(s)", list.Visibility, combo.ActualHeight, button.Content, changed);

// L5: the image button under the dark theme.
ImageButton imageButton = new ImageButton();
ImageButtonBase inner = (ImageButtonBase)imageButton.FindName("imgBtn");
Ui(() =>
{
    imageButton.NormalImage = new BitmapImage(new Uri("/Images/dark.png", UriKind.Relative));
    imageButton.LightNormalImage = new BitmapImage(new Uri("/Images/light.png", UriKind.Relative));
});
imageButton.Click += (s, e) => Say("L5 inner button tapped: Click reached the handler (sender is the inner button: {0})", s == inner);
Say("L5 images set: the inner button shows {0}", ((BitmapImage)inner.NormalImage).UriSource);
Shell.Click(inner);

// L6: the loading control.
LoadingControl loading = new LoadingControl();
Panel panel = (Panel)loading.FindName("panel");
Ui(() => { loading.Start(); loading.Start(); });
ProgressBar bar = panel.Children[0] as ProgressBar;
Say("L6 Start twice: {0}, {1} progress bar(s), styled PerformanceProgressBar: {2}", ((UIElement)loading.FindName("Loading")).Visibility,
    panel.Children.OfType<ProgressBar>().Count(), bar != null && bar.Style == loading.Resources["PerformanceProgressBar"]);
Ui(() => { loading.Stop(); loading.TextVisible = false; });
Say("L6 Stop, TextVisible false: {0}, {1} progress bar(s), label {2}", ((UIElement)loading.FindName("Loading")).Visibility,
    panel.Children.OfType<ProgressBar>().Count(), ((UIElement)loading.FindName("tbLabel")).Visibility);

// L7: the multi selector, single and multiple selection.
foreach (SelectionMode mode in new[] { SelectionMode.Single, SelectionMode.Multiple })
{
    MultiSelector selector = new MultiSelector { SelectionMode = mode, Height = 270 };
    int disappeared = 0;
    selector.DisappearAnimationCompleted += (s, e) => disappeared++;
    Ui(() =>
    {
        foreach (string item in new[] { "Internet", "MMS", "Office", "Home", "Roaming", "Test" })
            selector.Items.Add(item);
        selector.UpdateLayout();
    });
    ListBoxItem[] items = selector.Items.Cast<object>().Select(i => (ListBoxItem)selector.ItemContainerGenerator.ContainerFromItem(i)).ToArray();
    Say("L7 {0}: checkboxes {1}; first layout turned in items {2}", mode,
        VisualTreeHelper.GetChild(items[0], 0) is Panel row && row.Children.OfType<CheckBox>().Any(),
        string.Join(",", Enumerable.Range(0, items.Length).Where(i => items[i].Projection != null)));
    Ui(selector.DisappearAnimation);
    Say("L7 {0} DisappearAnimation: DisappearAnimationCompleted raised {1} time(s); item 0 RotationX {2}", mode, disappeared, P(items[0]).RotationX);
}

// L8: the helpers.
ListBox plain = new ListBox();
plain.UpdateLayout();
Say("L8 ThemeHelper.IsDarkTheme: {0}; GetScrollViewer: {1} \"{2}\"", ThemeHelper.IsDarkTheme(), VisualTreeHelperEx.GetScrollViewer(plain).GetType().Name, VisualTreeHelperEx.GetScrollViewer(plain).Name);
AddNumberSeperatorConverter converter = new AddNumberSeperatorConverter();
Say("L8 AddNumberSeperatorConverter: {0}", string.Join(", ", new[] { "1234567", "12.5", "abc" }.Select(v => v + " -> " + converter.Convert(v, typeof(string), null, CultureInfo.InvariantCulture))));

void L2(string name, Action start, Func<string> state)
{
    events = "";
    Ui(start);
    Say("L2 {0}:{1}; {2}", name, events, state());
}

static void Ui(Action action)
{
    Shell.Run(action);
    Shell.Pump(550); // the longest animation here is 0.5 s
}

static void Say(string format, params object[] args) => Console.WriteLine(format, args);
static PlaneProjection P(UIElement element) => element.GetPlaneProjection();
static CompositeTransform T(UIElement element) => element.GetCompositeTransform();
