/*
 * A ListBox that plays staggered X-axis rotation animations over its items: the rows up to the
 * current selection rotate in on the first layout pass in which that row's container exists, and
 * DisappearAnimation rotates the visible rows out and then raises DisappearAnimationCompleted. The
 * _animated flag holds off further appear runs until a disappear run completes and clears it, so
 * the next layout pass plays the appear animation again. The item container style is built from
 * XAML text when the template is applied: a check box per row for multiple selection, an accent
 * foreground on the selected row for single selection. AnimationEnabled switches both animations
 * off.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using Quavilor.UI.Effects;
using System.Windows.Media;

namespace Quavilor.UI.Controls
{
    public class MultiSelector : ListBox
    {
        /// <summary>
        /// Registered with null metadata, so the default is false; the constructor sets it to true.
        /// </summary>
        public static readonly DependencyProperty AnimationEnabledProperty = DependencyProperty.RegisterAttached("AnimationEnabled", typeof(bool), typeof(MultiSelector), null);

        public bool AnimationEnabled
        {
            get { return (bool)GetValue(AnimationEnabledProperty); }
            set { SetValue(AnimationEnabledProperty, value); }
        }
        /// <summary>
        /// Set once an appear run has started; cleared only by the completion handler of the last
        /// row in a disappear run.
        /// </summary>
        private bool _animated = false;
        /// <summary>
        /// Set the first time a selected item is scrolled into view and never cleared, so the list
        /// scrolls to the selection only once per instance.
        /// </summary>
        private bool _scrolled = false;
        /// <summary>
        /// Row height measured once from a realized container; zero means not yet measured. Both
        /// animations divide the control's height by it to estimate how many rows fit.
        /// </summary>
        private double _itemHeight = 0;

        public event EventHandler DisappearAnimationCompleted;

        public MultiSelector()
        {
            this.AnimationEnabled = true;
            // LayoutUpdated fires on every layout pass, so the handler relies on its early returns
            // and the _animated flag to start the appear animation once.
            this.LayoutUpdated += new EventHandler(MultiSelector_LayoutUpdated);
        }

        public override void OnApplyTemplate()
        {
            // The style is picked from SelectionMode only here; changing SelectionMode later does
            // not swap the container style.
            InitItemContainerStyle();
            base.OnApplyTemplate();
        }

        public void DisappearAnimation()
        {
            // With animations off nothing runs, and DisappearAnimationCompleted is not raised
            // either.
            if (!this.AnimationEnabled)
                return;

            ScrollViewer scrollviewer = VisualTreeHelperEx.GetScrollViewer(this);
            // The vertical offset is taken as the index of the top row, as with item-based
            // scrolling. Two extra rows cover partly shown ones: e.g. ActualHeight 400,
            // _itemHeight 90, 30 items, offset 5 give count = min(4 + 2, 30) = 6 and last = 11, so
            // rows 5 to 10 animate.
            int topindex = (int)scrollviewer.VerticalOffset;
            int count = Math.Min((int)(this.ActualHeight / _itemHeight) + 2, this.Items.Count);
            int last = Math.Min(topindex + count, this.Items.Count);

            int index = 0;
            for (int i = topindex; i < last; i++)
            {
                UIElement target = this.ItemContainerGenerator.ContainerFromIndex(i) as UIElement;
                StoryboardSingle sb = new StoryboardSingle(target);
                // Only the last row in the range reports completion, so the event fires once per
                // run and _animated is reset then; if the range is empty no handler is attached
                // and the event is not raised.
                if (i == last - 1)
                {
                    sb.DisappearCompleted += (sender, e) =>
                    {
                        if (DisappearAnimationCompleted != null)
                            DisappearAnimationCompleted(sender, e);
                        _animated = false;
                    };
                }
                // Successive rows, top down, get 0, 50, 100 and so on.
                sb.DisappearRotateX(index * 50);
                index++;
            }
        }

        private void MultiSelector_LayoutUpdated(object sender, EventArgs e)
        {
            if (!this.AnimationEnabled)
                return;

            if (this.Items.Count == 0)
                return;

            if (this.Visibility == System.Windows.Visibility.Collapsed)
                return;

            if (!_animated)
            {
                object item = null;
                int ind = 0;
                // The anchor is the single selection, or in other modes the last entry of
                // SelectedItems; with nothing selected the anchor index is 0 and item stays null.
                if (this.SelectionMode == SelectionMode.Single)
                {
                    item = this.SelectedItem;
                    ind = (this.SelectedIndex == -1) ? 0 : this.SelectedIndex;
                }
                else
                {
                    if (this.SelectedItems.Count > 0)
                    {
                        item = this.SelectedItems[this.SelectedItems.Count - 1];
                        ind = Items.IndexOf(item);
                    }
                }

                // Scrolling happens at most once and only with a selection; ScrollIntoView causes
                // further layout, and the check below keeps returning until the anchor's container
                // exists.
                if (!_scrolled)
                {
                    if (item != null)
                    {
                        _scrolled = true;
                        this.ScrollIntoView(item);
                    }
                }

                // Returning here leaves _animated false, so the next layout pass tries again.
                if (this.ItemContainerGenerator.ContainerFromIndex(ind) == null)
                    return;

                // The 90 fallback matches the Height="90" on each row's StackPanel in both
                // templates below.
                if (_itemHeight == 0)
                {
                    UIElement elem = this.ItemContainerGenerator.ContainerFromIndex(ind) as UIElement;
                    if (elem != null)
                        _itemHeight = elem.DesiredSize.Height;
                    else
                        _itemHeight = 90;                    
                }

                // The range ends at the anchor when it can: e.g. ActualHeight 400, _itemHeight 90,
                // 30 items, anchor 12 give count = min(4 + 1, 30) = 5, from = 8 and last = 13, so
                // rows 8 to 12 animate. With anchor 2, from clamps to 0 and last is 5, so rows 0
                // to 4 animate, past the anchor.
                int count = Math.Min((int)(this.ActualHeight / _itemHeight) + 1, this.Items.Count);
                int from = Math.Max(0, ind - count + 1);
                int last = Math.Min(from + count, this.Items.Count);

                int level = 0;
                for (int i = from; i < last; i++)
                {
                    UIElement target = this.ItemContainerGenerator.ContainerFromIndex(i) as UIElement;
                    StoryboardSingle sb = new StoryboardSingle(target);
                    // Rows get 0, 50, 100 and so on from the top of the range down.
                    sb.AppearRotateX(level * 50);
                    level++;
                }

                // Set even though rows outside the range were not animated; it stays set until a
                // disappear run completes.
                _animated = true;
            }
        }

        private void InitItemContainerStyle()
        {
            string styleText;
            
            // Template for multiple selection: a CheckBox bound two-way to the container's
            // IsSelected sits left of the content, so ticking the box and selecting the row stay
            // in step. Its Selected state is empty, which leaves the box as the only selection
            // cue.
            string stylewcheck = string.Join("\r\n", new string[]
            {
            @"<Style TargetType=""ListBoxItem""",
            @"                xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""",
            @"                xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">",
            @"                <Setter Property=""Template"">",
            @"                    <Setter.Value>",
            @"                        <ControlTemplate>",
            @"                            <StackPanel x:Name=""LayoutRoot"" Background=""{TemplateBinding Background}"" HorizontalAlignment=""{TemplateBinding HorizontalAlignment}"" VerticalAlignment=""{TemplateBinding VerticalAlignment}"" Orientation=""Horizontal"" Height=""90"">",
            @"                                <VisualStateManager.VisualStateGroups>",
            @"                                    <VisualStateGroup x:Name=""CommonStates"">",
            @"                                        <VisualState x:Name=""Normal""/>",
            @"                                        <VisualState x:Name=""MouseOver""/>",
            @"                                        <VisualState x:Name=""Disabled"">",
            @"                                            <Storyboard>",
            @"                                                <DoubleAnimation Duration=""0"" To="".5"" Storyboard.TargetProperty=""Opacity"" Storyboard.TargetName=""ContentContainer""/>",
            @"                                            </Storyboard>",
            @"                                        </VisualState>",
            @"                                    </VisualStateGroup>",
            @"                                    <VisualStateGroup x:Name=""SelectionStates"">",
            @"                                        <VisualState x:Name=""Unselected""/>",
            @"                                        <VisualState x:Name=""Selected""/>",
            @"                                    </VisualStateGroup>",
            @"                                </VisualStateManager.VisualStateGroups>",
            @"                                <CheckBox IsChecked=""{Binding Path=IsSelected, Mode=TwoWay, RelativeSource={RelativeSource TemplatedParent}}"" VerticalAlignment=""Center"" Margin=""0,5,5,0"" />",
            @"                                <ContentControl x:Name=""ContentContainer"" ContentTemplate=""{TemplateBinding ContentTemplate}"" Content=""{TemplateBinding Content}"" Foreground=""{TemplateBinding Foreground}"" HorizontalContentAlignment=""{TemplateBinding HorizontalContentAlignment}"" Margin=""{TemplateBinding Padding}"" VerticalContentAlignment=""{TemplateBinding VerticalContentAlignment}"" FontSize=""{TemplateBinding FontSize}"" FontFamily=""{TemplateBinding FontFamily}"" VerticalAlignment=""Center""/>",
            @"                            </StackPanel>",
            @"                        </ControlTemplate>",
            @"                    </Setter.Value>",
            @"                </Setter>",
            @"            </Style>"
            });

            // Template for single selection: no check box, and the Selected state sets the
            // content's Foreground to the PhoneAccentBrush static resource. Both templates dim
            // disabled content to half opacity and fix each row at 90 high.
            string stylewocheck = string.Join("\r\n", new string[]
            {
            @"<Style TargetType=""ListBoxItem""",
            @"                xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""",
            @"                xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">",
            @"                <Setter Property=""Template"">",
            @"                    <Setter.Value>",
            @"                        <ControlTemplate>",
            @"                            <StackPanel x:Name=""LayoutRoot"" Background=""{TemplateBinding Background}"" HorizontalAlignment=""{TemplateBinding HorizontalAlignment}"" VerticalAlignment=""{TemplateBinding VerticalAlignment}"" Orientation=""Horizontal"" Height=""90"">",
            @"                                <VisualStateManager.VisualStateGroups>",
            @"                                    <VisualStateGroup x:Name=""CommonStates"">",
            @"                                        <VisualState x:Name=""Normal""/>",
            @"                                        <VisualState x:Name=""MouseOver""/>",
            @"                                        <VisualState x:Name=""Disabled"">",
            @"                                            <Storyboard>",
            @"                                                <DoubleAnimation Duration=""0"" To="".5"" Storyboard.TargetProperty=""Opacity"" Storyboard.TargetName=""ContentContainer""/>",
            @"                                            </Storyboard>",
            @"                                        </VisualState>",
            @"                                    </VisualStateGroup>",
            @"                                    <VisualStateGroup x:Name=""SelectionStates"">",
            @"                                        <VisualState x:Name=""Unselected""/>",
            @"                                        <VisualState x:Name=""Selected"">",
		    @"						    <Storyboard>",
			@"							    <ObjectAnimationUsingKeyFrames Storyboard.TargetProperty=""Foreground"" Storyboard.TargetName=""ContentContainer"">",
				@"							    <DiscreteObjectKeyFrame KeyTime=""0"" Value=""{StaticResource PhoneAccentBrush}""/>",
			@"							    </ObjectAnimationUsingKeyFrames>",
		    @"						    </Storyboard>",
	        @"					    </VisualState>",
            @"                                    </VisualStateGroup>",
            @"                                </VisualStateManager.VisualStateGroups>",
            @"                                <ContentControl x:Name=""ContentContainer"" ContentTemplate=""{TemplateBinding ContentTemplate}"" Content=""{TemplateBinding Content}"" Foreground=""{TemplateBinding Foreground}"" HorizontalContentAlignment=""{TemplateBinding HorizontalContentAlignment}"" Margin=""{TemplateBinding Padding}"" VerticalContentAlignment=""{TemplateBinding VerticalContentAlignment}"" FontSize=""{TemplateBinding FontSize}"" FontFamily=""{TemplateBinding FontFamily}"" VerticalAlignment=""Center""/>",
            @"                            </StackPanel>",
            @"                        </ControlTemplate>",
            @"                    </Setter.Value>",
            @"                </Setter>",
            @"            </Style>"
            });

            // Single uses the accent template; every other mode uses the check-box template.
            if (SelectionMode == SelectionMode.Single)
            {
                styleText = stylewocheck;
            }
            else
            {
                styleText = stylewcheck;
            }

            // Each root carries its own xmlns declarations because the string is parsed alone,
            // outside any XAML file.
            this.ItemContainerStyle = XamlReader.Load(styleText) as Style;
        }
    }
}
