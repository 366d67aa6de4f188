// Stand-in for the host: AutoCAD colours (Autodesk.AutoCAD.Colors), written from the calls in src/.
using System;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByBlock = 193, ByLayer = 192, ByColor = 194, ByAci = 195 }

    /// <summary>A colour given by layer, by block, by AutoCAD colour index (ACI) or by RGB value.</summary>
    public sealed class Color
    {
        private static readonly string[] StandardNames = { "red", "yellow", "green", "cyan", "blue", "magenta", "white" };
        private readonly System.Drawing.Color rgb;

        private Color(ColorMethod method, short index, System.Drawing.Color rgb)
        {
            ColorMethod = method;
            ColorIndex = index;
            this.rgb = rgb;
        }

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            switch (colorMethod)
            {
                case ColorMethod.ByLayer: return new Color(colorMethod, 256, System.Drawing.Color.White);
                case ColorMethod.ByBlock: return new Color(colorMethod, 0, System.Drawing.Color.White);
                default: return new Color(ColorMethod.ByAci, colorIndex, AciToRgb(colorIndex));
            }
        }

        public static Color FromRgb(byte red, byte green, byte blue) =>
            new Color(ColorMethod.ByColor, -1, System.Drawing.Color.FromArgb(red, green, blue));

        public ColorMethod ColorMethod { get; }
        public short ColorIndex { get; }
        public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;
        public bool IsByBlock => ColorMethod == ColorMethod.ByBlock;
        public bool IsByAci => ColorMethod == ColorMethod.ByAci;
        public bool IsByColor => ColorMethod == ColorMethod.ByColor;
        public System.Drawing.Color ColorValue => rgb;

        /// <summary>The name AutoCAD shows: BYLAYER, BYBLOCK, a standard colour name, an index or "r,g,b".</summary>
        public string ColorNameForDisplay
        {
            get
            {
                switch (ColorMethod)
                {
                    case ColorMethod.ByLayer: return "BYLAYER";
                    case ColorMethod.ByBlock: return "BYBLOCK";
                    case ColorMethod.ByColor: return rgb.R + "," + rgb.G + "," + rgb.B;
                    default: return ColorIndex >= 1 && ColorIndex <= 7 ? StandardNames[ColorIndex - 1] : ColorIndex.ToString();
                }
            }
        }

        /// <summary>
        /// The RGB value of a colour index: 1-9 are the standard colours, 10-249 run through the hues
        /// in steps of 15 degrees (even indices full, odd ones half saturation, darker towards the
        /// end of each ten), 250-255 are greys.
        /// </summary>
        private static System.Drawing.Color AciToRgb(short index)
        {
            switch (index)
            {
                case 1: return System.Drawing.Color.FromArgb(255, 0, 0);
                case 2: return System.Drawing.Color.FromArgb(255, 255, 0);
                case 3: return System.Drawing.Color.FromArgb(0, 255, 0);
                case 4: return System.Drawing.Color.FromArgb(0, 255, 255);
                case 5: return System.Drawing.Color.FromArgb(0, 0, 255);
                case 6: return System.Drawing.Color.FromArgb(255, 0, 255);
                case 7: return System.Drawing.Color.FromArgb(255, 255, 255);
                case 8: return System.Drawing.Color.FromArgb(128, 128, 128);
                case 9: return System.Drawing.Color.FromArgb(192, 192, 192);
            }
            if (index >= 250 && index <= 255)
            {
                var grey = (int)Math.Round(51 + (index - 250) * 40.8);
                return System.Drawing.Color.FromArgb(grey, grey, grey);
            }
            if (index < 10 || index > 249)
            {
                return System.Drawing.Color.Black;
            }
            // AutoCAD looks up the RGB value of a colour index in its fixed colour table, but this
            // stub derives indices 10 to 249 from hue, saturation and value, so its results need
            // not equal the host's.
            double hue = (index / 10 - 1) * 15.0;
            int shade = index % 10;
            double value = new[] { 1.0, 1.0, 0.8, 0.8, 0.6, 0.6, 0.5, 0.5, 0.3, 0.3 }[shade];
            double saturation = shade % 2 == 0 ? 1.0 : 0.5;
            return FromHsv(hue, saturation, value);
        }

        private static System.Drawing.Color FromHsv(double hue, double saturation, double value)
        {
            double c = value * saturation;
            double x = c * (1 - Math.Abs(hue / 60 % 2 - 1));
            double m = value - c;
            double r = 0, g = 0, b = 0;
            if (hue < 60) { r = c; g = x; }
            else if (hue < 120) { r = x; g = c; }
            else if (hue < 180) { g = c; b = x; }
            else if (hue < 240) { g = x; b = c; }
            else if (hue < 300) { r = x; b = c; }
            else { r = c; b = x; }
            return System.Drawing.Color.FromArgb((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
        }
    }
}
