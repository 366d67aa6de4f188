using System.Windows.Media;

/// <summary>
/// Holds separate WPF colours for fill, line and point display; all start as default (transparent
/// black).
/// </summary>
public class GISCOLOR
{
    public Color Fill
    {
        get;
        set;
    }

    public Color Line
    {
        get;
        set;
    }

    public Color Point
    {
        get;
        set;
    }
}
