/*
 * Holds the colors, border width, corner radius and border style that the styled controls draw
 * with, and loads named sets of these from an XML file. LoadFromXml scans the file for elements
 * named after the requested style type, uses each one's id attribute as the key and deserializes
 * the element that follows with XmlSerializer. XmlColor lets the Color properties round-trip as
 * text, either a known color name or a hex #RRGGBB or #AARRGGBB string.
 */
using System;

using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SelbeNo
{
  public class ControlStyle
  {
    /// <summary>
    /// Serialized through XmlColor, whose Default text property holds the color string.
    /// </summary>
    [XmlElement(Type = typeof(XmlColor))]
    public Color BackColor { get; set;  }
    [XmlElement(Type = typeof(XmlColor))]
    public Color ForeColor { get; set; }
    [XmlElement(Type = typeof(XmlColor))]
    public Color BorderColor { get; set; }
    [XmlElement("BorderWidth")]
    public int BorderWidth { get; set; }
    [XmlElement("CornerRadius")]
    public float CornerRadius { get; set; }
    [XmlElement("BorderStyle")]
    public BorderStyle BorderStyle { get; set; }

    /// <summary>
    /// XmlSerializer calls this constructor, so any property missing from the XML keeps these
    /// values.
    /// </summary>
    public ControlStyle()
    {
      BackColor = Color.Empty;
      ForeColor = SystemColors.Control;
      BorderColor = SystemColors.ControlText;
      BorderWidth = 1;
      CornerRadius = 7.0f;
      BorderStyle = BorderStyle.None;
    }
      
    /// <summary>
    /// Returns null rather than an empty dictionary on any failure, including a missing or
    /// malformed file or a duplicate id, which makes Add throw.
    /// </summary>
    internal static Dictionary<string, ControlStyle> LoadFromXml(string fileName, string styleType)
    {
        Dictionary<string, ControlStyle> styledic = new Dictionary<string, ControlStyle>();

        try
        {
            using (var reader = XmlReader.Create(fileName))
            {
                reader.MoveToContent();

                while (reader.Read())
                {
                    // End tags have the same name but no attributes, so GetAttribute returns null
                    // and they are skipped.
                    if (reader.Name == styleType)
                    {
                        string styleID = reader.GetAttribute("id");
                        if (!string.IsNullOrEmpty(styleID))
                        {
                            // Steps past the style element's start tag so the deserializer starts
                            // at its child.
                            reader.Read();

                            XmlSerializer serializer = new XmlSerializer(typeof(ControlStyle));

                            styledic.Add(styleID, (ControlStyle)serializer.Deserialize(reader));
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            string msg = e.Message;
            return null;
        }

        return styledic;
    }

      
  }
}

namespace SelbeNo
{
  /// <summary>
  /// XML serializable color class.
  ///
  /// Unlike System.Drawing.Color, this class can be serialized to XML.
  /// </summary>
  public class XmlColor
  {
    private Color color_ = Color.Black;

    public XmlColor()
    {
    }

    public XmlColor(Color c)
    {
      color_ = c;
    }

    public static implicit operator Color(XmlColor x)
    {
      return x.color_;
    }

    public static implicit operator XmlColor(Color c)
    {
      return new XmlColor(c);
    }

    /// <summary>
    /// Convert a color to one of the following strings.
    ///
    /// "#RRGGBB" or "#AARRGGBB" - an HTML color value
    /// Any named .NET color, such as "White", "PapayaWhip", etc.
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public static string FromColor(Color color)
    {
      if (color.IsNamedColor)
      {
        return color.Name;
      }

      int argb = color.ToArgb();

      // Opaque colors drop the alpha byte, so ARGB 0xFF102030 becomes #102030, while alpha 0x80
      // keeps all eight digits as #80102030.
      if (((uint)argb >> 24) == 0xFF)
      {
        return String.Format("#{0:X6}", argb & 0xFFFFFF);
      }

      return String.Format("#{0:X8}", argb);
    }

    public static Color ToColor(string value)
    {
      try
      {
        if (value[0] == '#')
        {
          // A string of seven characters or fewer (#RRGGBB) gets alpha 0xFF added, and a longer
          // one carries its own alpha; #102030 gives 0x102030 + 0xFF000000 = 0xFF102030.
          return Color.FromArgb(((value.Length > 7) ? 0 : unchecked((int)0xFF000000))
                                + Int32.Parse(value.Substring(1), System.Globalization.NumberStyles.HexNumber));
        }
        else
        {
          return Color.FromName(value);
        }
      }
      catch (Exception)
      {
      }

      // Empty, null or unparsable input reaches this line through the caught exception.
      return Color.Black;
    }

    /// <summary>
    /// Serialized as the element's text content.
    /// </summary>
    [XmlText]
    public string Default
    {
      get
      {
        return FromColor(color_);
      }
      set
      {
        color_ = ToColor(value);
      }
    }
  }

  
}
