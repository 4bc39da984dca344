/*
 * Keeps the app's visual style in code: color, font-alias and spacing constants, and factory
 * methods that return newly styled MAUI controls for pages to compose. The font names must match
 * the aliases registered at startup, so renaming one side breaks the other. Some helpers also do
 * wiring: ListRow attaches tap handlers, EmptyState attaches a click handler, and ShowError
 * toggles an error label that ErrorLabel creates hidden.
 */
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace NorveRia.App.Theme;

public static class NorveRiaTheme
{
    public static readonly Color Cream = Color.FromArgb("#F7EFE8");
    public static readonly Color Surface = Color.FromArgb("#FFFBF8");
    public static readonly Color SurfaceMuted = Color.FromArgb("#F0E6DE");
    public static readonly Color Rose = Color.FromArgb("#E8A0B0");
    public static readonly Color RoseDeep = Color.FromArgb("#C45C72");
    public static readonly Color Wine = Color.FromArgb("#1A1218");
    public static readonly Color WineMid = Color.FromArgb("#2A1C24");
    public static readonly Color Ink = Color.FromArgb("#2A1F24");
    public static readonly Color Muted = Color.FromArgb("#6E5A62");
    public static readonly Color Subtle = Color.FromArgb("#9A8790");
    public static readonly Color OnAccent = Color.FromArgb("#2A1F24");
    public static readonly Color Danger = Color.FromArgb("#B4233A");
    /// <summary>
    /// FromRgba reads the eight hex digits with alpha last, unlike FromArgb above, which expects
    /// alpha first.
    /// </summary>
    public static readonly Color Line = Color.FromRgba("#2A1F241F");
    public static readonly Color LineStrong = Color.FromRgba("#2A1F2433");

    /// <summary>
    /// These must equal the alias names passed to AddFont in MauiProgram.
    /// </summary>
    public const string FontDisplay = "Fraunces";
    public const string FontSans = "Outfit";
    public const string FontSansMedium = "OutfitMedium";
    public const string FontSansSemiBold = "OutfitSemiBold";

    /// <summary>
    /// This is the spacing scale used for padding, margins and stack spacing in the factories
    /// below.
    /// </summary>
    public const double SpaceXs = 6;
    public const double SpaceSm = 10;
    public const double SpaceMd = 16;
    public const double SpaceLg = 24;
    public const double SpaceXl = 32;
    public const double Radius = 14;
    public const double RadiusPill = 999;

    /// <summary>
    /// Each factory builds a new control on every call. A MAUI element can have only one parent, so
    /// a returned control cannot be placed in two layouts at once.
    /// </summary>
    public static Label BrandMark(double size = 40) =>
        new()
        {
            Text = "NorveRia",
            FontFamily = FontDisplay,
            FontSize = size,
            TextColor = Ink,
            CharacterSpacing = -0.5,
        };

    /// <summary>NorveRia wordmark with "Ria" in deep rose.</summary>
    public static Label BrandMarkAccent(double size = 40) =>
        new()
        {
            FontFamily = FontDisplay,
            FontSize = size,
            CharacterSpacing = -0.5,
            FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Text = "Norve", TextColor = Ink, FontFamily = FontDisplay, FontSize = size },
                    new Span { Text = "Ria", TextColor = RoseDeep, FontFamily = FontDisplay, FontSize = size },
                },
            },
        };

    public static Label PageTitle(string text) =>
        new()
        {
            Text = text,
            FontFamily = FontDisplay,
            FontSize = 28,
            TextColor = Ink,
            CharacterSpacing = -0.3,
            LineHeight = 1.15,
        };

    public static Label SectionTitle(string text) =>
        new()
        {
            Text = text,
            FontFamily = FontSansSemiBold,
            FontSize = 17,
            TextColor = Ink,
        };

    /// <summary>
    /// Size defaults to 15. Line height is a multiplier of the font size, not a unit value.
    /// </summary>
    public static Label Body(string text, double size = 15) =>
        new()
        {
            Text = text,
            FontFamily = FontSans,
            FontSize = size,
            TextColor = Muted,
            LineHeight = 1.35,
        };

    public static Label Caption(string text) =>
        new()
        {
            Text = text,
            FontFamily = FontSans,
            FontSize = 13,
            TextColor = Subtle,
        };

    /// <summary>
    /// The label starts hidden with no text. ShowError is the method meant to reveal or hide it.
    /// </summary>
    public static Label ErrorLabel() =>
        new()
        {
            FontFamily = FontSans,
            FontSize = 13,
            TextColor = Danger,
            IsVisible = false,
        };

    /// <summary>
    /// Keyboard is only assigned when one is passed, so otherwise the Entry keeps its default
    /// keyboard. isPassword masks the typed characters.
    /// </summary>
    public static Entry Field(string placeholder, Keyboard? keyboard = null, bool isPassword = false)
    {
        var e = new Entry
        {
            Placeholder = placeholder,
            PlaceholderColor = Subtle,
            TextColor = Ink,
            FontFamily = FontSans,
            FontSize = 16,
            BackgroundColor = Surface,
            IsPassword = isPassword,
            HeightRequest = 52,
        };
        if (keyboard is not null)
            e.Keyboard = keyboard;
        return e;
    }

    /// <summary>
    /// This puts a caption above the entry inside WrapField's bordered box. The entry passed in is
    /// the same instance the caller keeps, so the caller can still read its Text.
    /// </summary>
    public static View FieldBlock(string label, Entry entry) =>
        new VerticalStackLayout
        {
            Spacing = SpaceXs,
            Children =
            {
                new Label { Text = label, FontFamily = FontSansMedium, FontSize = 13, TextColor = Ink },
                WrapField(entry),
            },
        };

    /// <summary>
    /// The corner radius (14) is reused as horizontal padding with 2 vertically, keeping the
    /// content inset from the rounded corners.
    /// </summary>
    public static Border WrapField(View content) =>
        new()
        {
            Stroke = Line,
            StrokeThickness = 1,
            BackgroundColor = Surface,
            Padding = new Thickness(Radius, 2),
            StrokeShape = new RoundRectangle { CornerRadius = Radius },
            Content = content,
        };

    public static Button PrimaryButton(string text) =>
        new()
        {
            Text = text,
            BackgroundColor = RoseDeep,
            TextColor = Colors.White,
            FontFamily = FontSansSemiBold,
            FontSize = 16,
            CornerRadius = (int)RadiusPill,
            HeightRequest = 52,
            Padding = new Thickness(SpaceLg, 12),
        };

    public static Button SecondaryButton(string text) =>
        new()
        {
            Text = text,
            BackgroundColor = Colors.Transparent,
            TextColor = RoseDeep,
            FontFamily = FontSansMedium,
            FontSize = 15,
            BorderColor = LineStrong,
            BorderWidth = 1,
            CornerRadius = (int)RadiusPill,
            HeightRequest = 48,
            Padding = new Thickness(20, SpaceSm),
        };

    /// <summary>
    /// The background is transparent and the border width is zero, so only the rose text shows.
    /// </summary>
    public static Button GhostButton(string text) =>
        new()
        {
            Text = text,
            BackgroundColor = Colors.Transparent,
            TextColor = RoseDeep,
            FontFamily = FontSansMedium,
            FontSize = 15,
            BorderWidth = 0,
            HeightRequest = 44,
            Padding = new Thickness(8, 4),
        };

    /// <summary>
    /// This draws a 1-unit-high rule with SpaceSm (10) of margin above and below.
    /// </summary>
    public static BoxView Hairline() =>
        new() { HeightRequest = 1, Color = Line, Margin = new Thickness(0, SpaceSm) };

    /// <summary>
    /// The card is only tappable when onTap is given. parameter becomes the gesture's
    /// CommandParameter, which the handler reads from TappedEventArgs.Parameter.
    /// </summary>
    public static Border ListRow(View content, EventHandler<TappedEventArgs>? onTap = null, object? parameter = null)
    {
        var card = new Border
        {
            Stroke = Line,
            StrokeThickness = 1,
            BackgroundColor = Surface,
            Padding = new Thickness(SpaceMd),
            StrokeShape = new RoundRectangle { CornerRadius = Radius },
            Content = content,
        };
        if (onTap is not null)
        {
            var tap = new TapGestureRecognizer { CommandParameter = parameter };
            tap.Tapped += onTap;
            card.GestureRecognizers.Add(tap);
        }

        return card;
    }

    public static View EmptyState(string title, string detail, string? actionText = null, EventHandler? onAction = null)
    {
        var stack = new VerticalStackLayout
        {
            Spacing = SpaceSm,
            Padding = new Thickness(SpaceLg, SpaceXl),
            HorizontalOptions = LayoutOptions.Center,
            Children =
            {
                new Label { Text = title, FontFamily = FontSansSemiBold, FontSize = 17, TextColor = Ink, HorizontalTextAlignment = TextAlignment.Center },
                new Label { Text = detail, FontFamily = FontSans, FontSize = 14, TextColor = Muted, HorizontalTextAlignment = TextAlignment.Center, MaximumWidthRequest = 280 },
            },
        };

        // The button appears only when both actionText is non-empty and onAction is set. If either
        // is missing, just the title and detail labels show.
        if (!string.IsNullOrEmpty(actionText) && onAction is not null)
        {
            var btn = PrimaryButton(actionText);
            btn.Clicked += onAction;
            // The top-only margin separates the button from the detail text without adding space
            // below it.
            btn.Margin = new Thickness(0, SpaceMd, 0, 0);
            stack.Children.Add(btn);
        }

        return stack;
    }

    /// <summary>
    /// Padding defaults to 24 on the left, top and right and 32 at the bottom. A passed Thickness
    /// replaces all four sides.
    /// </summary>
    public static ScrollView PageScroll(View content, Thickness? padding = null) =>
        new ScrollView
        {
            BackgroundColor = Cream,
            Content = new VerticalStackLayout
            {
                Padding = padding ?? new Thickness(SpaceLg, SpaceLg, SpaceLg, SpaceXl),
                Spacing = SpaceMd,
                Children = { content },
            },
        };

    /// <summary>
    /// Opacity is set to 0 first so the element starts invisible even if it was already visible.
    /// The awaited task then completes once the 280 ms ease-out reaches full opacity.
    /// </summary>
    public static async Task FadeInAsync(VisualElement element)
    {
        element.Opacity = 0;
        await element.FadeTo(1, 280, Easing.CubicOut);
    }

    /// <summary>
    /// This extension lets a view be created and assigned a Grid row in one expression. It returns
    /// the same view so initializers can chain.
    /// </summary>
    public static T WithRow<T>(this T view, int row) where T : BindableObject
    {
        Grid.SetRow(view, row);
        return view;
    }

    /// <summary>
    /// A null, empty or whitespace message hides the label and clears its text. Any other message
    /// is shown exactly as given.
    /// </summary>
    public static void ShowError(Label label, string? message)
    {
        if (string.IsNullOrWhiteSpace(message))
        {
            label.IsVisible = false;
            label.Text = "";
        }
        else
        {
            label.Text = message;
            label.IsVisible = true;
        }
    }
}
