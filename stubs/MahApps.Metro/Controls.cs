// Stand-in for MahApps.Metro, which the package registry does not serve: only what the window of
// Twofoo Catcher uses, built on plain WPF controls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A Window that shows its RightWindowCommands at the top right, above its content.
    /// </summary>
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty RightWindowCommandsProperty =
            DependencyProperty.Register("RightWindowCommands", typeof(WindowCommands), typeof(MetroWindow));

        public WindowCommands RightWindowCommands
        {
            get { return (WindowCommands)GetValue(RightWindowCommandsProperty); }
            set { SetValue(RightWindowCommandsProperty, value); }
        }

        public MetroWindow()
        {
            FrameworkElementFactory Commands = new FrameworkElementFactory(typeof(ContentPresenter));
            Commands.SetValue(DockPanel.DockProperty, Dock.Top);
            Commands.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            Commands.SetBinding(ContentPresenter.ContentProperty, new Binding("RightWindowCommands") { RelativeSource = RelativeSource.TemplatedParent });

            FrameworkElementFactory Panel = new FrameworkElementFactory(typeof(DockPanel));
            Panel.AppendChild(Commands);
            Panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            FrameworkElementFactory Adorners = new FrameworkElementFactory(typeof(AdornerDecorator));
            Adorners.AppendChild(Panel);

            FrameworkElementFactory Root = new FrameworkElementFactory(typeof(Border));
            Root.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            Root.AppendChild(Adorners);

            Template = new ControlTemplate(typeof(MetroWindow)) { VisualTree = Root };
        }
    }

    /// <summary>
    /// The buttons of a window's title bar, side by side.
    /// </summary>
    public class WindowCommands : ItemsControl
    {
        public WindowCommands()
        {
            FrameworkElementFactory Panel = new FrameworkElementFactory(typeof(StackPanel));
            Panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(Panel);
        }
    }

    public enum TransitionType
    {
        Default,
    }

    /// <summary>
    /// A ContentControl; this stand-in swaps its content without an animation.
    /// </summary>
    public class TransitioningContentControl : ContentControl
    {
        public TransitionType Transition { get; set; }
    }
}
