using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;

namespace SelbeNo
{
    /// <summary>
    /// Turns an SVG document into GDI+ paths and draws them. It reads the shapes (path, rect,
    /// circle, ellipse, line, polyline, polygon) inside svg and g elements, their transforms, and
    /// plain colour fills and strokes with their opacities, from attributes or a style attribute.
    /// Text, gradients, patterns, masks and references (use) are not drawn.
    /// </summary>
    class gclsImageSVG : Iimage
    {
        // Lengths of the root element are turned into pixels at this resolution.
        private readonly float dpiY;

        public gclsImageSVG(float dpiY)
        {
            this.dpiY = dpiY;
        }

        public Ivector CreateVector(XmlNode xmlNode)
        {
            return new Vector(xmlNode, dpiY);
        }

        /// <summary>
        /// The image keeps its aspect ratio. Stretched, it fills the clip bounds less the margin;
        /// otherwise it is drawn at its own size, made smaller only to fit.
        /// </summary>
        public void Draw(Graphics graphics, Ivector ivector, bool stretchImage, ContentAlignment contentAlignment, float margin = 3f)
        {
            var vector = (Vector)ivector;
            RectangleF bounds = graphics.ClipBounds;
            bounds.Inflate(-margin, -margin);
            if (bounds.Width <= 0 || bounds.Height <= 0 || vector.ViewBox.Width <= 0 || vector.ViewBox.Height <= 0)
                return;

            float scale = Math.Min(bounds.Width / vector.ViewBox.Width, bounds.Height / vector.ViewBox.Height);
            if (!stretchImage)
                scale = Math.Min(scale, Math.Min(vector.Width / vector.ViewBox.Width, vector.Height / vector.ViewBox.Height));
            float width = vector.ViewBox.Width * scale;
            float height = vector.ViewBox.Height * scale;

            float x = bounds.Left;
            if (contentAlignment == ContentAlignment.TopCenter || contentAlignment == ContentAlignment.MiddleCenter || contentAlignment == ContentAlignment.BottomCenter)
                x += (bounds.Width - width) / 2;
            else if (contentAlignment == ContentAlignment.TopRight || contentAlignment == ContentAlignment.MiddleRight || contentAlignment == ContentAlignment.BottomRight)
                x += bounds.Width - width;
            float y = bounds.Top;
            if (contentAlignment == ContentAlignment.MiddleLeft || contentAlignment == ContentAlignment.MiddleCenter || contentAlignment == ContentAlignment.MiddleRight)
                y += (bounds.Height - height) / 2;
            else if (contentAlignment == ContentAlignment.BottomLeft || contentAlignment == ContentAlignment.BottomCenter || contentAlignment == ContentAlignment.BottomRight)
                y += bounds.Height - height;

            // The caller's transform and smoothing are put back afterwards.
            GraphicsState state = graphics.Save();
            try
            {
                graphics.TranslateTransform(x, y);
                graphics.ScaleTransform(scale, scale);
                graphics.TranslateTransform(-vector.ViewBox.X, -vector.ViewBox.Y);
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                foreach (svgPath path in vector.Paths)
                {
                    if (path.Fill.HasValue)
                        using (var brush = new SolidBrush(path.Fill.Value))
                        {
                            graphics.FillPath(brush, path.Path);
                        }
                    if (path.Stroke.HasValue && path.StrokeWidth > 0)
                        using (var pen = new Pen(path.Stroke.Value, path.StrokeWidth))
                        {
                            graphics.DrawPath(pen, path.Path);
                        }
                }
            }
            finally
            {
                graphics.Restore(state);
            }
        }

        public void Dispose()
        {
        }

        #region Parsing

        /// <summary>
        /// Paint settings that an element passes on to its children.
        /// </summary>
        private class Style
        {
            public Color? Fill = Color.Black;
            public Color? Stroke = null;
            public float StrokeWidth = 1f;
            public FillMode FillRule = FillMode.Winding;
            public float Opacity = 1f;
            public float FillOpacity = 1f;
            public float StrokeOpacity = 1f;

            public Style Copy()
            {
                return (Style)MemberwiseClone();
            }
        }

        private static readonly Regex numberPattern = new Regex(@"[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?");

        private static float toFloat(string value)
        {
            return float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// All numbers in a list such as "0 0 24 24" or "1,2 3-4".
        /// </summary>
        private static float[] numbers(string value)
        {
            var ret = new List<float>();
            foreach (Match m in numberPattern.Matches(value ?? string.Empty))
                ret.Add(toFloat(m.Value));
            return ret.ToArray();
        }

        /// <summary>
        /// A length of the root element in pixels; a missing, relative (%) or unreadable length
        /// gives 0.
        /// </summary>
        private static float length(string value, float dpi)
        {
            if (string.IsNullOrEmpty(value) || value.EndsWith("%"))
                return 0;
            Match m = numberPattern.Match(value);
            if (!m.Success)
                return 0;
            float number = toFloat(m.Value);
            switch (value.Substring(m.Index + m.Length).Trim().ToLowerInvariant())
            {
                case "pt": return number * dpi / 72f;
                case "pc": return number * dpi / 6f;
                case "in": return number * dpi;
                case "cm": return number * dpi / 2.54f;
                case "mm": return number * dpi / 25.4f;
                default: return number * dpi / 96f;
            }
        }

        /// <summary>
        /// The attribute, or the same property in the style attribute, which wins.
        /// </summary>
        private static string property(XmlNode xmlNode, string name)
        {
            string value = null;
            XmlNode attribute = xmlNode.Attributes == null ? null : xmlNode.Attributes.GetNamedItem(name);
            if (attribute != null)
                value = attribute.Value;
            XmlNode style = xmlNode.Attributes == null ? null : xmlNode.Attributes.GetNamedItem("style");
            if (style != null)
            {
                foreach (string declaration in style.Value.Split(';'))
                {
                    int colon = declaration.IndexOf(':');
                    if (colon > 0 && declaration.Substring(0, colon).Trim() == name)
                        value = declaration.Substring(colon + 1).Trim();
                }
            }
            return value == null ? null : value.Trim();
        }

        private static float attributeNumber(XmlNode xmlNode, string name)
        {
            float[] values = numbers(property(xmlNode, name));
            return values.Length > 0 ? values[0] : 0f;
        }

        /// <summary>
        /// Reads a paint: null for "none", Inherited for a value that is missing or not a colour
        /// this class draws (such as a gradient reference).
        /// </summary>
        private static Color? paint(string value, Color? inherited)
        {
            if (string.IsNullOrEmpty(value) || value == "inherit")
                return inherited;
            if (value == "none")
                return null;
            if (value == "currentColor")
                return Color.Black;
            try
            {
                if (value.StartsWith("rgb("))
                {
                    float[] rgb = numbers(value);
                    if (value.Contains("%"))
                        return Color.FromArgb((int)(rgb[0] * 2.55f), (int)(rgb[1] * 2.55f), (int)(rgb[2] * 2.55f));
                    return Color.FromArgb((int)rgb[0], (int)rgb[1], (int)rgb[2]);
                }
                Color color = ColorTranslator.FromHtml(value);
                return color.IsEmpty ? inherited : color;
            }
            catch
            {
                return inherited;
            }
        }

        private static Style styleOf(XmlNode xmlNode, Style parent)
        {
            var style = parent.Copy();
            style.Fill = paint(property(xmlNode, "fill"), parent.Fill);
            style.Stroke = paint(property(xmlNode, "stroke"), parent.Stroke);
            string value = property(xmlNode, "stroke-width");
            if (!string.IsNullOrEmpty(value))
                style.StrokeWidth = attributeNumber(xmlNode, "stroke-width");
            value = property(xmlNode, "fill-rule");
            if (value == "evenodd")
                style.FillRule = FillMode.Alternate;
            else if (value == "nonzero")
                style.FillRule = FillMode.Winding;
            // Opacity multiplies down the tree; fill- and stroke-opacity are inherited as they are.
            value = property(xmlNode, "opacity");
            if (!string.IsNullOrEmpty(value))
                style.Opacity *= attributeNumber(xmlNode, "opacity");
            value = property(xmlNode, "fill-opacity");
            if (!string.IsNullOrEmpty(value))
                style.FillOpacity = attributeNumber(xmlNode, "fill-opacity");
            value = property(xmlNode, "stroke-opacity");
            if (!string.IsNullOrEmpty(value))
                style.StrokeOpacity = attributeNumber(xmlNode, "stroke-opacity");
            return style;
        }

        /// <summary>
        /// The transform attribute (matrix, translate, scale, rotate, skewX, skewY) applied after
        /// the parent's.
        /// </summary>
        private static Matrix transformOf(XmlNode xmlNode, Matrix parent)
        {
            var matrix = parent.Clone();
            XmlNode attribute = xmlNode.Attributes == null ? null : xmlNode.Attributes.GetNamedItem("transform");
            if (attribute == null)
                return matrix;
            foreach (Match m in Regex.Matches(attribute.Value, @"(\w+)\s*\(([^)]*)\)"))
            {
                float[] v = numbers(m.Groups[2].Value);
                switch (m.Groups[1].Value)
                {
                    case "matrix":
                        if (v.Length == 6)
                            using (var step = new Matrix(v[0], v[1], v[2], v[3], v[4], v[5]))
                                matrix.Multiply(step);
                        break;
                    case "translate":
                        if (v.Length > 0)
                            matrix.Translate(v[0], v.Length > 1 ? v[1] : 0f);
                        break;
                    case "scale":
                        if (v.Length > 0)
                            matrix.Scale(v[0], v.Length > 1 ? v[1] : v[0]);
                        break;
                    case "rotate":
                        if (v.Length == 3)
                            matrix.RotateAt(v[0], new PointF(v[1], v[2]));
                        else if (v.Length > 0)
                            matrix.Rotate(v[0]);
                        break;
                    case "skewX":
                        if (v.Length > 0)
                            matrix.Shear((float)Math.Tan(v[0] * Math.PI / 180), 0f);
                        break;
                    case "skewY":
                        if (v.Length > 0)
                            matrix.Shear(0f, (float)Math.Tan(v[0] * Math.PI / 180));
                        break;
                }
            }
            return matrix;
        }

        /// <summary>
        /// Adds the shapes of the children, in document order, with paths already moved into the
        /// root's coordinates.
        /// </summary>
        private static void readChildren(XmlNode xmlNode, Style parentStyle, Matrix parentMatrix, List<Ipath> paths)
        {
            foreach (XmlNode node in xmlNode.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                    continue;
                if (property(node, "display") == "none")
                    continue;
                Style style = styleOf(node, parentStyle);
                using (Matrix matrix = transformOf(node, parentMatrix))
                {
                    if (node.LocalName == "g" || node.LocalName == "svg")
                    {
                        readChildren(node, style, matrix, paths);
                        continue;
                    }
                    GraphicsPath path = shapeOf(node);
                    if (path == null)
                        continue;
                    path.FillMode = style.FillRule;
                    path.Transform(matrix);
                    // A stroke is as wide as the transform makes it.
                    float[] m = matrix.Elements;
                    float scale = (float)Math.Sqrt(Math.Abs(m[0] * m[3] - m[1] * m[2]));
                    paths.Add(new svgPath(path, withAlpha(style.Fill, style.Opacity * style.FillOpacity), withAlpha(style.Stroke, style.Opacity * style.StrokeOpacity), style.StrokeWidth * scale));
                }
            }
        }

        private static Color? withAlpha(Color? color, float opacity)
        {
            if (!color.HasValue)
                return null;
            int alpha = (int)(color.Value.A * Math.Max(0f, Math.Min(1f, opacity)));
            return Color.FromArgb(alpha, color.Value);
        }

        /// <summary>
        /// The outline of a shape element; null for any other element.
        /// </summary>
        private static GraphicsPath shapeOf(XmlNode node)
        {
            var path = new GraphicsPath();
            switch (node.LocalName)
            {
                case "path":
                    addPathData(path, property(node, "d") ?? string.Empty);
                    return path;
                case "rect":
                    {
                        float x = attributeNumber(node, "x"), y = attributeNumber(node, "y");
                        float w = attributeNumber(node, "width"), h = attributeNumber(node, "height");
                        float rx = attributeNumber(node, "rx"), ry = attributeNumber(node, "ry");
                        if (rx == 0) rx = ry;
                        if (ry == 0) ry = rx;
                        rx = Math.Min(rx, w / 2);
                        ry = Math.Min(ry, h / 2);
                        if (w <= 0 || h <= 0)
                            break;
                        if (rx <= 0)
                        {
                            path.AddRectangle(new RectangleF(x, y, w, h));
                            return path;
                        }
                        path.StartFigure();
                        path.AddArc(x, y, rx * 2, ry * 2, 180, 90);
                        path.AddArc(x + w - rx * 2, y, rx * 2, ry * 2, 270, 90);
                        path.AddArc(x + w - rx * 2, y + h - ry * 2, rx * 2, ry * 2, 0, 90);
                        path.AddArc(x, y + h - ry * 2, rx * 2, ry * 2, 90, 90);
                        path.CloseFigure();
                        return path;
                    }
                case "circle":
                    {
                        float r = attributeNumber(node, "r");
                        if (r <= 0)
                            break;
                        path.AddEllipse(attributeNumber(node, "cx") - r, attributeNumber(node, "cy") - r, r * 2, r * 2);
                        return path;
                    }
                case "ellipse":
                    {
                        float rx = attributeNumber(node, "rx"), ry = attributeNumber(node, "ry");
                        if (rx <= 0 || ry <= 0)
                            break;
                        path.AddEllipse(attributeNumber(node, "cx") - rx, attributeNumber(node, "cy") - ry, rx * 2, ry * 2);
                        return path;
                    }
                case "line":
                    path.AddLine(attributeNumber(node, "x1"), attributeNumber(node, "y1"), attributeNumber(node, "x2"), attributeNumber(node, "y2"));
                    return path;
                case "polyline":
                case "polygon":
                    {
                        float[] v = numbers(property(node, "points"));
                        if (v.Length < 4)
                            break;
                        var points = new PointF[v.Length / 2];
                        for (int i = 0; i < points.Length; i++)
                            points[i] = new PointF(v[i * 2], v[i * 2 + 1]);
                        if (node.LocalName == "polygon")
                            path.AddPolygon(points);
                        else
                            path.AddLines(points);
                        return path;
                    }
            }
            path.Dispose();
            return null;
        }

        /// <summary>
        /// Adds the figures of path data (the d attribute): M, L, H, V, C, S, Q, T, A and Z, upper
        /// case absolute and lower case relative. Reading stops at the first error, keeping what
        /// was read, as SVG viewers do.
        /// </summary>
        private static void addPathData(GraphicsPath path, string data)
        {
            var reader = new PathReader(data);
            PointF current = PointF.Empty, start = PointF.Empty, lastControl = PointF.Empty;
            char command = ' ', previous = ' ';
            try
            {
                while (reader.More())
                {
                    if (reader.AtCommand())
                        command = reader.Command();
                    else if (command == 'M')
                        command = 'L';
                    else if (command == 'm')
                        command = 'l';
                    else if (command == ' ' || command == 'Z' || command == 'z')
                        break;
                    bool relative = char.IsLower(command);
                    PointF origin = relative ? current : PointF.Empty;
                    switch (char.ToUpperInvariant(command))
                    {
                        case 'M':
                            current = reader.Point(origin);
                            start = current;
                            path.StartFigure();
                            break;
                        case 'L':
                            {
                                PointF to = reader.Point(origin);
                                path.AddLine(current, to);
                                current = to;
                                break;
                            }
                        case 'H':
                            {
                                PointF to = new PointF(reader.Number() + origin.X, current.Y);
                                path.AddLine(current, to);
                                current = to;
                                break;
                            }
                        case 'V':
                            {
                                PointF to = new PointF(current.X, reader.Number() + origin.Y);
                                path.AddLine(current, to);
                                current = to;
                                break;
                            }
                        case 'C':
                            {
                                PointF c1 = reader.Point(origin), c2 = reader.Point(origin), to = reader.Point(origin);
                                path.AddBezier(current, c1, c2, to);
                                lastControl = c2;
                                current = to;
                                break;
                            }
                        case 'S':
                            {
                                // The first control point mirrors the last one of a previous C or S.
                                PointF c1 = "CcSs".IndexOf(previous) >= 0 ? mirror(lastControl, current) : current;
                                PointF c2 = reader.Point(origin), to = reader.Point(origin);
                                path.AddBezier(current, c1, c2, to);
                                lastControl = c2;
                                current = to;
                                break;
                            }
                        case 'Q':
                            {
                                PointF q = reader.Point(origin), to = reader.Point(origin);
                                addQuadratic(path, current, q, to);
                                lastControl = q;
                                current = to;
                                break;
                            }
                        case 'T':
                            {
                                PointF q = "QqTt".IndexOf(previous) >= 0 ? mirror(lastControl, current) : current;
                                PointF to = reader.Point(origin);
                                addQuadratic(path, current, q, to);
                                lastControl = q;
                                current = to;
                                break;
                            }
                        case 'A':
                            {
                                float rx = reader.Number(), ry = reader.Number(), rotation = reader.Number();
                                bool largeArc = reader.Flag(), sweep = reader.Flag();
                                PointF to = reader.Point(origin);
                                addArc(path, current, to, rx, ry, rotation, largeArc, sweep);
                                current = to;
                                break;
                            }
                        case 'Z':
                            path.CloseFigure();
                            current = start;
                            break;
                        default:
                            return;
                    }
                    previous = command;
                }
            }
            catch (FormatException)
            {
            }
        }

        private static PointF mirror(PointF control, PointF about)
        {
            return new PointF(2 * about.X - control.X, 2 * about.Y - control.Y);
        }

        private static void addQuadratic(GraphicsPath path, PointF from, PointF control, PointF to)
        {
            // A quadratic curve is the cubic one whose control points lie two thirds of the way
            // from each end to the quadratic control point.
            var c1 = new PointF(from.X + 2f / 3f * (control.X - from.X), from.Y + 2f / 3f * (control.Y - from.Y));
            var c2 = new PointF(to.X + 2f / 3f * (control.X - to.X), to.Y + 2f / 3f * (control.Y - to.Y));
            path.AddBezier(from, c1, c2, to);
        }

        /// <summary>
        /// An elliptical arc given by its end points (SVG implementation notes, F.6.5): its centre
        /// and angles are found, then it is drawn on the unrotated ellipse and turned into place.
        /// </summary>
        private static void addArc(GraphicsPath path, PointF from, PointF to, float rx, float ry, float rotation, bool largeArc, bool sweep)
        {
            rx = Math.Abs(rx);
            ry = Math.Abs(ry);
            if (rx == 0 || ry == 0 || from == to)
            {
                if (from != to)
                    path.AddLine(from, to);
                return;
            }
            double phi = rotation * Math.PI / 180;
            double cos = Math.Cos(phi), sin = Math.Sin(phi);
            double dx = (from.X - to.X) / 2.0, dy = (from.Y - to.Y) / 2.0;
            double x1 = cos * dx + sin * dy, y1 = -sin * dx + cos * dy;
            // Radii too small to reach are scaled up just enough.
            double lambda = (x1 * x1) / (rx * rx) + (y1 * y1) / (ry * ry);
            if (lambda > 1)
            {
                rx *= (float)Math.Sqrt(lambda);
                ry *= (float)Math.Sqrt(lambda);
            }
            double numerator = rx * rx * ry * ry - rx * rx * y1 * y1 - ry * ry * x1 * x1;
            double denominator = rx * rx * y1 * y1 + ry * ry * x1 * x1;
            double factor = Math.Sqrt(Math.Max(0, numerator / denominator)) * (largeArc == sweep ? -1 : 1);
            double cx1 = factor * rx * y1 / ry, cy1 = -factor * ry * x1 / rx;
            double cx = cos * cx1 - sin * cy1 + (from.X + to.X) / 2.0;
            double cy = sin * cx1 + cos * cy1 + (from.Y + to.Y) / 2.0;
            double startAngle = Math.Atan2((y1 - cy1) / ry, (x1 - cx1) / rx);
            double endAngle = Math.Atan2((-y1 - cy1) / ry, (-x1 - cx1) / rx);
            double sweepAngle = endAngle - startAngle;
            if (sweep && sweepAngle < 0)
                sweepAngle += 2 * Math.PI;
            else if (!sweep && sweepAngle > 0)
                sweepAngle -= 2 * Math.PI;

            using (var arc = new GraphicsPath())
            using (var turn = new Matrix())
            {
                arc.AddArc((float)(cx - rx), (float)(cy - ry), rx * 2, ry * 2, (float)(startAngle * 180 / Math.PI), (float)(sweepAngle * 180 / Math.PI));
                turn.RotateAt(rotation, new PointF((float)cx, (float)cy));
                arc.Transform(turn);
                path.AddPath(arc, true);
            }
        }

        /// <summary>
        /// Reads the commands, numbers and arc flags of path data in turn; separators are spaces
        /// and commas, and a sign or second point also starts a new number.
        /// </summary>
        private class PathReader
        {
            private readonly string data;
            private int index;

            public PathReader(string data)
            {
                this.data = data;
            }

            private void skip()
            {
                while (index < data.Length && (char.IsWhiteSpace(data[index]) || data[index] == ','))
                    index++;
            }

            public bool More()
            {
                skip();
                return index < data.Length;
            }

            public bool AtCommand()
            {
                skip();
                return index < data.Length && char.IsLetter(data[index]) && data[index] != 'e' && data[index] != 'E';
            }

            public char Command()
            {
                skip();
                return data[index++];
            }

            public float Number()
            {
                skip();
                Match m = numberPattern.Match(data, index);
                if (!m.Success || m.Index != index)
                    throw new FormatException("Number expected at position " + index);
                index += m.Length;
                return toFloat(m.Value);
            }

            public PointF Point(PointF origin)
            {
                float x = Number();
                float y = Number();
                return new PointF(origin.X + x, origin.Y + y);
            }

            /// <summary>
            /// An arc flag is one character, 0 or 1, and may touch what follows.
            /// </summary>
            public bool Flag()
            {
                skip();
                if (index >= data.Length || (data[index] != '0' && data[index] != '1'))
                    throw new FormatException("Flag expected at position " + index);
                return data[index++] == '1';
            }
        }

        #endregion

        private class Vector : Ivector
        {
            public readonly RectangleF ViewBox;
            // The image's own size in pixels.
            public readonly float Width;
            public readonly float Height;
            public List<Ipath> Paths = new List<Ipath>();

            /// <summary>
            /// Without a viewBox the width and height give the coordinate space; without those the
            /// viewBox gives the size.
            /// </summary>
            public Vector(XmlNode xmlNode, float dpiY)
            {
                float[] box = numbers(property(xmlNode, "viewBox"));
                Width = length(property(xmlNode, "width"), dpiY);
                Height = length(property(xmlNode, "height"), dpiY);
                if (box.Length == 4)
                    ViewBox = new RectangleF(box[0], box[1], box[2], box[3]);
                else
                    ViewBox = new RectangleF(0, 0, Width * 96f / dpiY, Height * 96f / dpiY);
                if (Width <= 0)
                    Width = ViewBox.Width * dpiY / 96f;
                if (Height <= 0)
                    Height = ViewBox.Height * dpiY / 96f;
                using (var identity = new Matrix())
                    readChildren(xmlNode, styleOf(xmlNode, new Style()), identity, Paths);
            }

            public void Dispose()
            {
                if (Paths != null)
                {
                    foreach (var path in Paths)
                        path.Dispose();
                    Paths = null;
                }
            }
        }

        private class svgPath : Ipath
        {
            public GraphicsPath Path;
            public readonly Color? Fill;
            public readonly Color? Stroke;
            public readonly float StrokeWidth;

            public svgPath(GraphicsPath path, Color? fill, Color? stroke, float strokeWidth)
            {
                Path = path;
                Fill = fill;
                Stroke = stroke;
                StrokeWidth = strokeWidth;
            }

            public void Dispose()
            {
                if (Path != null)
                    Path.Dispose();
                Path = null;
            }
        }
    }
}
