using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ValvoVia;

namespace TwofooCatcher
{
    /// <summary>
    /// Interaction logic for AboutPanel.xaml
    /// </summary>
    public partial class AboutPanel : UserControl, IIChContentPanel
    {
        /// <summary>
        /// Raised with this panel as sender and null event args when the back button is clicked.
        /// </summary>
        public event EventHandler BackButtonClicked;

        public AboutPanel()
        {
            InitializeComponent();

            VersionNumberTextBlock.Text = DefaultValues.AppVersion;
            HomepageUrlTextBlock.Text = "http://telsaza.example/fil3tr33#catcher";

            // Clearing first replaces any inlines declared in the markup, so the panel shows
            // exactly two lines.
            CopyrightTextBlock.Inlines.Clear();
            CopyrightTextBlock.Inlines.Add(new Run(DefaultValues.CopyrightTextLine_1));
            CopyrightTextBlock.Inlines.Add(new LineBreak());
            CopyrightTextBlock.Inlines.Add(new Run("All rights reserved. | http://telsaza.example"));
        }

        private void HomepageUrlTextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SharedUtil.ShellOpen(HomepageUrlTextBlock.Text);
        }

        /// <summary>
        /// The URL is taken from the last Run in the clicked TextBlock. Non-Run inlines, blank text
        /// and anything not http or https are ignored.
        /// </summary>
        private void OpenUrlTextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            string StrUrl;
            if ((tb != null) && (tb.Inlines.Count > 0))
            {
                Run r = tb.Inlines.LastInline as Run;
                if ((r != null) && (!string.IsNullOrWhiteSpace(StrUrl = r.Text)))
                {
                    if (URL.IsHttpOrHttps(StrUrl))
                    {
                        SharedUtil.ShellOpen(StrUrl);
                    }
                }
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            UIHelper.SafeEventHandlerCall(BackButtonClicked, this, null);
        }
    }
}
