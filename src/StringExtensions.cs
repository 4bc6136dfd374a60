/// <summary>
/// Wraps strings in Unity rich-text tags for color, bold, italic and size, each method
/// concatenating an opening tag, the text and the matching closing tag. The named colors use
/// prebuilt opening tags holding RRGGBBAA hex values, while Colored builds its tag from an int
/// formatted as eight uppercase hex digits. Calls can be chained to nest tags.
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// COLOR_START and COLOR_MID are the two halves of an opening tag around a hex value and are
    /// used only by Colored; the named colors below are complete opening tags.
    /// </summary>
    private static readonly string COLOR_START = "<color=#";
    private static readonly string COLOR_MID = ">";

    private static readonly string COLOR_GREEN = "<color=#008000ff>";
    private static readonly string COLOR_ORANGE = "<color=#ffa500ff>";
    private static readonly string COLOR_BLUE = "<color=#0000ffff>";
    private static readonly string COLOR_RED = "<color=#ff0000ff>";
    private static readonly string COLOR_YELLOW = "<color=#ffff00ff>";
    private static readonly string COLOR_MAGENTA = "<color=#ff00ffff>";
    private static readonly string COLOR_GREY = "<color=#808080ff>";
    private static readonly string COLOR_LIGHTBLUE = "<color=#add8e6ff>";
    private static readonly string COLOR_NAVY = "<color=#000080ff>";
    private static readonly string COLOR_TEAL = "<color=#008080ff>";
    private static readonly string COLOR_BLACK = "<color=#000000ff>";
    private static readonly string COLOR_LOADING_MODULE = "<color=#7DFEC7FF>";
    /// <summary>
    /// A single closing tag serves every color, because rich text closes by tag name, not by value.
    /// </summary>
    private static readonly string COLOR_END = "</color>";

    private static readonly string BOLD_START = "<b>";
    private static readonly string BOLD_END = "</b>";

    private static readonly string ITALIC_START = "<i>";
    private static readonly string ITALIC_END = "</i>";
    /// <summary>
    /// SIZE_START and SIZE_MIDDLE surround a number and are used only by the sized Italic overload.
    /// </summary>
    private static readonly string SIZE_START = "<size=";
    private static readonly string SIZE_MIDDLE = ">";
    private static readonly string SIZE_END = "</size>";

    /// <summary>
    /// Colors the string hex8Digits. Use with "RRGGBBAA" = "FF0000FF" as example for color hexes.
    /// </summary>
    /// <returns>The colored.</returns>
    /// <param name="text">Text.</param>
    /// <param name="hex8Digits">Hex8 digits.</param>
    public static string Colored(this string text, int hex8Digits)
    {
        // X8 pads to eight digits, so 0xFF becomes "000000FF" and 0x00FF00FF gives
        // "<color=#00FF00FF>". Values above int.MaxValue arrive as negative ints, whose X8 form is
        // still their eight-digit two's-complement pattern.
        return COLOR_START + hex8Digits.ToString("X8") + COLOR_MID + text + COLOR_END;
    }

    /// <summary>
    /// Every named color follows this pattern, so chaining nests the tags: "x".Bold().Green() gives
    /// "&lt;color=#008000ff&gt;&lt;b&gt;x&lt;/b&gt;&lt;/color&gt;".
    /// </summary>
    public static string Green(this string text)
    {
        return COLOR_GREEN + text + COLOR_END;
    }

    public static string Orange(this string text)
    {
        return COLOR_ORANGE + text + COLOR_END;
    }

    public static string Blue(this string text)
    {
        return COLOR_BLUE + text + COLOR_END;
    }

    public static string Red(this string text)
    {
        return COLOR_RED + text + COLOR_END;
    }

    public static string Yellow(this string text)
    {
        return COLOR_YELLOW + text + COLOR_END;
    }

    public static string Magenta(this string text)
    {
        return COLOR_MAGENTA + text + COLOR_END;
    }

    public static string Grey(this string text)
    {
        return COLOR_GREY + text + COLOR_END;
    }

    public static string LightBlue(this string text)
    {
        return COLOR_LIGHTBLUE + text + COLOR_END;
    }

    public static string Navy(this string text)
    {
        return COLOR_NAVY + text + COLOR_END;
    }

    public static string Teal(this string text)
    {
        return COLOR_TEAL + text + COLOR_END;
    }

    public static string Black(this string text)
    {
        return COLOR_BLACK + text + COLOR_END;
    }

    public static string LoadingModuleColor(this string text)
    {
        return COLOR_LOADING_MODULE + text + COLOR_END;
    }

    /// <summary>
    /// Bold and the Italic overloads nest the same way when chained with a color method, and the
    /// innermost call's tags end up closest to the text.
    /// </summary>
    public static string Bold(this string text)
    {
        return BOLD_START + text + BOLD_END;
    }

    public static string Italic(this string text)
    {
        return ITALIC_START + text + ITALIC_END;
    }

    public static string Italic(this string text, int size)
    {
        // "hi".Italic(20) gives "<i><size=20>hi</size></i>".
        return ITALIC_START + SIZE_START + size + SIZE_MIDDLE + text + SIZE_END + ITALIC_END;
    }
}
