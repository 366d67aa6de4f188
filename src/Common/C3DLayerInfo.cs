/*
 * Holds one layer's name and its red, green and blue components, all kept as strings and set
 * through the constructor or the properties.
 */
namespace CPIXML.Model.Common
{
    public class C3DLayerInfo
    {
        public string Name { get; set; }
        public string Red { get; set; }
        public string Green { get; set; }
        public string Blue { get; set; }


        public C3DLayerInfo(string name, string red, string green, string blue)
        {
            Name = name;
            Red = red;
            Green = green;
            Blue = blue;
        }
        public C3DLayerInfo() { }
    }
}
