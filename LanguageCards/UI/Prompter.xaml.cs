/*
 * Shows one of two panels that both display the same bound Text: a prompt panel with an arrow
 * image, or a continue panel. Changing DisplayMode runs a callback that makes one panel visible
 * and collapses the other, and Display sets the mode and the text in one call.
 */
using System.Windows;
using System.Windows.Controls;


namespace LanguageCards.UI
{
  /// <summary>
  /// Prompt shows the prompt panel with the arrow, Continue the continue panel. Request and Success
  /// are other names for the same two.
  /// </summary>
  public enum PrompterDisplayMode
  {
    Prompt,
    Continue,
    Request = Prompt,
    Success = Continue
  }

  /// <summary>
  /// Interaction logic for Prompter.xaml
  /// </summary>
  public partial class Prompter : UserControl
  {
    /// <summary>
    /// The Prompt default matches the XAML, where the continue panel starts collapsed. The callback
    /// runs only when the value changes, so this agreement sets the initial view.
    /// </summary>
    public static readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register
    (
      "DisplayMode",
      typeof(PrompterDisplayMode),
      typeof(Prompter),
      new UIPropertyMetadata(PrompterDisplayMode.Prompt, DisplayModePropertyChanged)
    );
    public PrompterDisplayMode DisplayMode
    {
      get
      {
        return (PrompterDisplayMode)GetValue(DisplayModeProperty);
      }
      set
      {
        SetValue(DisplayModeProperty, value);
      }
    }

    private static void DisplayModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      Prompter prompter = (Prompter)d;
      PrompterDisplayMode newValue = (PrompterDisplayMode)e.NewValue;
      // Any value other than Prompt shows the continue panel.
      if (newValue == PrompterDisplayMode.Prompt)
      {
        prompter.promptPanel.Visibility = Visibility.Visible;
        prompter.continuePanel.Visibility = Visibility.Collapsed;
      }
      else
      {
        prompter.promptPanel.Visibility = Visibility.Collapsed;
        prompter.continuePanel.Visibility = Visibility.Visible;
      }
    }

    /// <summary>
    /// Both TextBlocks bind to this through ElementName, so whichever panel is visible shows the
    /// same value.
    /// </summary>
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register
    (
      "Text",
      typeof(string),
      typeof(Prompter),
      new UIPropertyMetadata(null)
    );
    public string Text
    {
      get
      {
        return (string)GetValue(TextProperty);
      }
      set
      {
        SetValue(TextProperty, value);
      }
    }


    public Prompter()
    {
      InitializeComponent();
    }


    public void Display(PrompterDisplayMode displayMode, string text)
    {
      DisplayMode = displayMode;
      Text = text;
    }
  }
}
