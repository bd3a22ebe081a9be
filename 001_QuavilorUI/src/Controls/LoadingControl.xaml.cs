/*
 * Shows and hides a loading indicator. Start makes the Loading element visible and puts an
 * indeterminate progress bar, styled by the local PerformanceProgressBar resource, at the front of
 * panel; Stop collapses Loading and takes that bar out again. The number of children in panel
 * marks whether the bar is present. Text and TextVisible write straight through to the tbLabel
 * element.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quavilor.UI.Controls
{
    public partial class LoadingControl : UserControl
    {
        #region Fields

        private string _text;
        /// <summary>
        /// Filled lazily by Create; Start looks the style up on its own each time.
        /// </summary>
        private Style MyPerformanceStyle;

        #endregion

        #region Properties

        private bool _textVisible = true;
        public bool TextVisible
        {
            get
            {
                return _textVisible;
            }
            set
            {
                _textVisible = value;
                tbLabel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public string Text 
        {
            get { return _text; }
            set { _text = value; tbLabel.Text = value; }
        }

        #endregion

        #region Constructor

        public LoadingControl()
        {
            InitializeComponent();
        }

        #endregion


        #region Public Methods

        public void Start()
        {
            Loading.Visibility = Visibility.Visible;

            // This local hides the field of the same name. If the style is missing, Loading is
            // already visible when the exception is thrown, and nothing is inserted.
            Style MyPerformanceStyle = Resources["PerformanceProgressBar"] as Style;

            if (MyPerformanceStyle == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }

            // One child means no bar yet. A second Start while the bar is there adds nothing, and
            // any other count leaves panel alone.
            if (panel.Children.Count == 1)
            {
                ProgressBar performanceBar = new ProgressBar()
                {
                    IsIndeterminate = true,
                    Style = MyPerformanceStyle
                };

                panel.Children.Insert(0, performanceBar);
            }
        }

        public void Stop()
        {
            Loading.Visibility = Visibility.Collapsed;
            // Two children means the bar from Start sits at index 0, so only that one is removed.
            if (panel.Children.Count == 2)
            {
                panel.Children.RemoveAt(0);
            }
        }

        #endregion

        #region Private Methods

        private ProgressBar Create()
        {
            if(MyPerformanceStyle == null)
            {
                MyPerformanceStyle = Resources["PerformanceProgressBar"] as Style;
            }

            return new ProgressBar
            {
                Margin = new Thickness(0, 25, 0, 0),
                IsIndeterminate = true,
                Style = MyPerformanceStyle
            };
        }

        #endregion
    }
}
