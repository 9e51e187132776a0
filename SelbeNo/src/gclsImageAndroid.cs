/*
 * Loads Android vector-drawable XML into a tree of paths and groups and paints it with GDI+.
 * CreateVector turns the root node into a private Vector. Its constructor reads android:-prefixed
 * attributes through getNodeTypedValue and builds child nodes through getSubPaths. Each path's
 * pathData is parsed into a GraphicsPath at load time by graphicsPathFor and nextNumber, so bad
 * data fails while loading, not while drawing. Draw must receive a Vector made by CreateVector; it
 * scales the viewport onto the clip bounds and walks the tree in drawPaths, applying and then
 * undoing each group's transform.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using System.ComponentModel;
namespace SelbeNo
{
    class gclsImageAndroid : Iimage
    {
        /// <summary>
        /// Every attribute lookup is prefixed with this, so an attribute without the android:
        /// prefix is not found.
        /// </summary>
        const string ap = "android:";
        public Ivector CreateVector(XmlNode xmlNode)
        {
            return new Vector(xmlNode);
        }

        /// <summary>
        /// A missing or empty attribute is converted from "0" unless T is a Nullable type, so a
        /// missing float such as strokeWidth or viewportWidth reads as 0.
        /// </summary>
        private static T getNodeTypedValue<T>(XmlNode xmlNode, string name)
        {
            var valueAsString = default(string);
            if (xmlNode.Attributes.GetNamedItem(ap + name) != null)
                valueAsString = xmlNode.Attributes.GetNamedItem(ap + name).InnerText;

            var convertFrom = typeof(T);
            var converter = TypeDescriptor.GetConverter(convertFrom);

            if (string.IsNullOrEmpty(valueAsString)) {
                if (Nullable.GetUnderlyingType(convertFrom) != null)
                    return (T)converter.ConvertFrom(valueAsString);
                else
                    return (T)converter.ConvertFrom("0");
            }
            return (T)converter.ConvertFrom(valueAsString);

        }
        // reads path information
        private static Ipath[] getSubPaths(XmlNodeList xmlNodes)
        {
            var ret = new List<Ipath>();
            // Other child elements are skipped; document order is kept, so later items paint over
            // earlier ones.
            foreach (XmlNode node in xmlNodes)
            {
                if (node.Name == "path")
                    ret.Add(new vectorPath(node));
                else if (node.Name == "group")
                    ret.Add(new vectorGroup(node));
                else if (node.Name == "clip-path")
                    ret.Add(new vectorClipPath(node));
            }
            return ret.ToArray();
        }
        // calculates path data points
        private static GraphicsPath graphicsPathFor(string pathData)
        {
            // posX and posY hold the current point, startX and startY the start of the subpath for
            // Z, and ctrlX and ctrlY the last second control point for S.
            float posX = 0.0f;
            float posY = 0.0f;
            var isAbsolute = true;
            float startX = 0.0f;
            float startY = 0.0f;
            float ctrlX = 0.0f;
            float ctrlY = 0.0f;
            var prevCommand = ' ';
            // A relative command adds its numbers to the current point; an absolute one replaces
            // it.
            void updateXY(float x, float y)
            {
                if (isAbsolute)
                {
                    posX = x;
                    posY = y;
                }
                else
                {
                    posX += x;
                    posY += y;
                }

            }
            void updateX(float x)
            {
                if (isAbsolute)
                    posX = x;
                else
                    posX += x;
            }
            void updateY(float y)
            {
                if (isAbsolute)
                    posY = y;
                else
                    posY += y;
            }

            var graphicsPath = new GraphicsPath();

            graphicsPath.StartFigure();

            // The outer loop reads one command letter; a lowercase letter makes the command
            // relative. Example: "m10,10 l5,0" moves to (10,10) and draws a line to (15,10).
            for (var i = 0; i < pathData.Length; )

            {
                try
                {
                    isAbsolute = char.IsUpper(pathData[i]);
                    var command = char.ToUpper(pathData[i++]);
                    // The command repeats while numbers follow it, so "L1,2 3,4" draws two line
                    // segments.
                    while (true)
                    {
                        if (command == 'M')
                        {
                            var x = nextNumber(pathData, ref i);
                            var y = nextNumber(pathData, ref i);
                            // Each move starts a new figure, so a later Z closes only the current
                            // subpath.
                            graphicsPath.StartFigure();
                            updateXY(x, y);
                            startX = posX;
                            startY = posY;
                            // Further coordinate pairs after a move are implicit line commands.
                            command = 'L';
                        }
                        else if (command == 'C')
                        {
                            var x1 = nextNumber(pathData, ref i);
                            var y1 = nextNumber(pathData, ref i);
                            var x2 = nextNumber(pathData, ref i);
                            var y2 = nextNumber(pathData, ref i);
                            var xh = nextNumber(pathData, ref i);
                            var yh = nextNumber(pathData, ref i);
                            // Relative commands give x1..y2 and the end point as offsets from the
                            // current point.
                            var ox = isAbsolute ? 0.0f : posX;
                            var oy = isAbsolute ? 0.0f : posY;
                            // Example: at (10,0), "c1,1 2,2 3,0" draws a curve with control points
                            // (11,1) and (12,2) ending at (13,0).
                            graphicsPath.AddBezier(posX, posY, ox + x1, oy + y1, ox + x2, oy + y2, ox + xh, oy + yh);
                            ctrlX = ox + x2;
                            ctrlY = oy + y2;
                            updateXY(xh, yh);
                        }
                        else if (command == 'S')
                        {
                            // The first control point is the reflection of the previous second
                            // control point, or the current point when the previous command was
                            // not a cubic curve.
                            var ox = isAbsolute ? 0.0f : posX;
                            var oy = isAbsolute ? 0.0f : posY;
                            // Example: if the last control point was (8,2) and the pen is at
                            // (10,0), the reflected first control point is (12,-2).
                            var reflect = (prevCommand == 'C') || (prevCommand == 'S');
                            var x1 = reflect ? 2 * posX - ctrlX : posX;
                            var y1 = reflect ? 2 * posY - ctrlY : posY;
                            var x2 = ox + nextNumber(pathData, ref i);
                            var y2 = oy + nextNumber(pathData, ref i);
                            var xh = nextNumber(pathData, ref i);
                            var yh = nextNumber(pathData, ref i);
                            graphicsPath.AddBezier(posX, posY, x1, y1, x2, y2, ox + xh, oy + yh);
                            ctrlX = x2;
                            ctrlY = y2;
                            updateXY(xh, yh);
                        }
                        else if (command == 'H')
                        {
                            var xh = nextNumber(pathData, ref i);
                            // Only x changes; the line stays at the current y.
                            graphicsPath.AddLine(posX, posY, isAbsolute ? xh : posX + xh, posY);
                            updateX(xh);
                        }
                        else if (command == 'V')
                        {
                            var yh = nextNumber(pathData, ref i);
                            graphicsPath.AddLine(posX, posY, posX, isAbsolute ? yh : posY + yh);
                            updateY(yh);
                        }
                        else if (command == 'L')
                        {
                            var xh = nextNumber(pathData, ref i);
                            var yh = nextNumber(pathData, ref i);
                            graphicsPath.AddLine(posX, posY, isAbsolute ? xh : posX + xh, isAbsolute ? yh : posY + yh);
                            updateXY(xh, yh);
                        }
                        else if (command == 'Z')
                        {
                            // Closing returns the pen to the start of the subpath.
                            posX = startX; posY = startY;
                            graphicsPath.CloseFigure();
                            // Steps past one character after Z unless it is a command letter or
                            // the end of the data.
                            if ((i < pathData.Length) && !char.IsLetter(pathData[i]))
                                i++;
                        }
                        else
                            throw new Exception("Invalid Command: " + command + " at position: " + i);
                        // Remembered so that an S directly after C or S knows whether to reflect
                        // the previous control point.
                        prevCommand = command;

                        // Separators are skipped; the loop exits at the end of the data or at a
                        // letter, which the outer loop reads as the next command.
                        while ((i < pathData.Length) && ((pathData[i] == ' ') || (pathData[i] == ',')))
                            i++;
                        if ((i == pathData.Length) || char.IsLetter(pathData[i]))
                            break;
                    }
                }
                catch
                {
                    // Any failure inside the parser, including an index running off the end or a
                    // bad number, is rethrown as one of these two messages with the position.
                    if (i > pathData.Length)
                        throw new Exception("Unexpected end of path data.");
                    throw new Exception("Unexpected character at position: " + i);
                }
            }

            return (graphicsPath);
        }

        // return next number while incrementing index
        private static float nextNumber(string value, ref int index)
        {
            while (value[index] == ' ' || value[index] == ',') index++;
            // The separator skip above throws when only separators remain; graphicsPathFor turns
            // that into its own error.
            var start = index;
            if (value[index] == '-' || value[index] == '+') index++;
            // A sign is part of the number only at the start or right after e or E, so "10-5"
            // reads as 10 and then -5, and "-1.5e-3,2" reads as -1.5e-3 and stops at the comma.
            while (index < value.Length && (char.IsNumber(value[index]) || value[index] == '.' ||
                ((value[index] == 'e' || value[index] == 'E') && index > start) ||
                ((value[index] == '-' || value[index] == '+') && (value[index - 1] == 'e' || value[index - 1] == 'E'))))
                index++;
            return Convert.ToSingle(value.Substring(start, index - start));
        }

        public void Draw(Graphics graphics, Ivector ivector, bool stretchImage, ContentAlignment contentAlignment, float margin = 3.0f )
        {
            // The cast requires an Ivector made by CreateVector.
            var vector = (Vector)ivector;
            var clipBounds = graphics.ClipBounds;
            stretchImage = true;
            // Maps viewport units onto the clip rectangle. Example: a viewport 24 wide drawn into
            // a 48-pixel-wide clip gives scaleX = 2.
            var scaleX = (float)(clipBounds.Width / vector.viewportWidth);
            var scaleY = (float)(clipBounds.Height / vector.viewportHeight);
            // For MiddleLeft, both scales use the clip height, and the image is shifted 3 pixels
            // to the right.
            if (contentAlignment == ContentAlignment.MiddleLeft)
            {
                scaleY = (float)(clipBounds.Height / vector.viewportHeight);
                scaleX = (float)(clipBounds.Height / vector.viewportWidth);
                graphics.TranslateTransform(3.0f, 0.0f);

                // A zero viewport size gives an infinite or non-positive scale; the check then
                // leaves the transform unscaled only when a scale is not above 0.
                if (stretchImage && scaleX > 0 && scaleY > 0)
                    graphics.ScaleTransform(scaleX, scaleY);
            }
            else
            {
                scaleX = (float)(clipBounds.Width / vector.viewportWidth);
                scaleY = (float)(clipBounds.Height / vector.viewportHeight);
                if (stretchImage && scaleX > 0 && scaleY > 0)
                    graphics.ScaleTransform(scaleX, scaleY);
            }
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            drawPaths(vector.subpaths, graphics);
            // Clears every transform on graphics, including any the caller set before Draw.
            graphics.ResetTransform();
        }
        private static void drawPaths(Ipath[] nodes, Graphics graphics)
        {
            foreach (var node in nodes)
            {
                if (node is vectorPath)
                {
                    var v = ((vectorPath)node);
                    // Each path is stroked and then filled, so the fill paints over the inner half
                    // of the stroke.
                    using (var pen = new Pen(ColorTranslator.FromHtml(v.strokeColor), v.strokeWidth))
                    {
                        graphics.DrawPath(pen, v.gPath);
                        if (!string.IsNullOrEmpty(v.fillColor))
                            using (var brush = new SolidBrush(ColorTranslator.FromHtml(v.fillColor)))
                            {
                                graphics.FillPath(brush, v.gPath);
                            }
                    }
                }
                else if (node is vectorGroup)
                {
                    // A missing scaleX or scaleY reads as 0, so the > 0 tests leave the scale
                    // unchanged; the rotation is in degrees about the current origin.
                    var group = ((vectorGroup)node);
                    // The group scale is undone after the children are drawn.
                    if ((group.scaleX > 0) && (group.scaleY > 0))
                        graphics.ScaleTransform(group.scaleX, group.scaleY);

                    if (group.rotation != 0)
                        graphics.RotateTransform(group.rotation);

                    if ((group.translationX != 0) || (group.translationY != 0))
                        graphics.TranslateTransform(group.translationX, group.translationY);
                    drawPaths(group.subpaths, graphics);
                    // Transforms are undone in reverse order, translate, then rotate, then scale.
                    if ((group.translationX != 0) || (group.translationY != 0))
                        graphics.TranslateTransform(-group.translationX, -group.translationY);

                    if (group.rotation != 0)
                        graphics.RotateTransform(-group.rotation);

                    if ((group.scaleX > 0) && (group.scaleY > 0))
                        graphics.ScaleTransform(1 / group.scaleX, 1 / group.scaleY);

                }
                else if (node is vectorClipPath)
                {
                }
            }
        }

        public void Dispose()
        {
        }




        /// <summary>
        /// Draw scales by viewportWidth and viewportHeight; subpaths holds the top-level paths,
        /// groups and clip-paths in document order.
        /// </summary>
        private class Vector : Ivector
        {
            public readonly string name;
            public readonly string height;
            public readonly string width;
            public readonly float viewportHeight;
            public readonly float viewportWidth;
            public readonly string alpha;
            public Ipath[] subpaths;
            public Vector(XmlNode xmlNode)
            {
                name = getNodeTypedValue<string>(xmlNode, "name");
                height = getNodeTypedValue<string>(xmlNode, "height");
                width = getNodeTypedValue<string>(xmlNode, "width");
                viewportHeight = getNodeTypedValue<float>(xmlNode, "viewportHeight");
                viewportWidth = getNodeTypedValue<float>(xmlNode, "viewportWidth");
                alpha = getNodeTypedValue<string>(xmlNode, "alpha");
                subpaths = getSubPaths(xmlNode.ChildNodes);
                
            }

            /// <summary>
            /// Releases every child once and sets subpaths to null, so a second call does nothing.
            /// </summary>
            public void Dispose()
            {
                if (subpaths != null)
                {
                    foreach (var subpath in subpaths)
                        subpath.Dispose();
                    subpaths = null;
                }
            }
        }

        /// <summary>
        /// Keeps only the name and the raw pathData; no GraphicsPath is built for it.
        /// </summary>
        struct vectorClipPath : Ipath
        {
            public readonly string name;
            public readonly string pathData;

            public vectorClipPath(XmlNode xmlNode)
            {
                name = getNodeTypedValue<string>(xmlNode, "name");
                pathData = getNodeTypedValue<string>(xmlNode, "pathData");
            }

            public void Dispose()
            {

            }
        }
        /// <summary>
        /// The constructor parses pathData into gPath, so a parse error propagates out of
        /// CreateVector.
        /// </summary>
        class vectorPath : Ipath
        {
            public readonly string name;
            public readonly string pathData;
            public GraphicsPath gPath;
            public readonly string fillColor;
            public readonly string strokeColor;
            public readonly string strokeAlpha;
            public readonly string strokeLineCap;
            public readonly string strokeLineJoin;
            public readonly string strokeMiterLimit;
            public readonly string fillAlpha;
            public readonly float strokeWidth; 
            public  vectorPath(XmlNode xmlNode)
            {
                name = getNodeTypedValue<string>(xmlNode, "name");
                pathData = getNodeTypedValue<string>(xmlNode, "pathData");
                // Parsed before the colour attributes are read, so a bad path fails before any
                // other attribute is read.
                gPath = graphicsPathFor(pathData);
                fillColor = getNodeTypedValue<string>(xmlNode, "fillColor");
                strokeColor = getNodeTypedValue<string>(xmlNode, "strokeColor");
                fillAlpha = getNodeTypedValue<string>(xmlNode, "fillAlpha");
                strokeWidth = getNodeTypedValue<float>(xmlNode, "strokeWidth");
                strokeAlpha = getNodeTypedValue<string>(xmlNode, "strokeAlpha");
                strokeLineCap = getNodeTypedValue<string>(xmlNode, "strokeLineCap");
                strokeLineJoin = getNodeTypedValue<string>(xmlNode, "strokeLineJoin");
                strokeMiterLimit = getNodeTypedValue<string>(xmlNode, "strokeMiterLimit");
            }

            public void Dispose()
            {
                if (gPath != null)
                    gPath.Dispose();
            }
        }
        /// <summary>
        /// Holds a group's transform values and its children; drawPaths applies the transform
        /// around drawing the children.
        /// </summary>
        struct vectorGroup : Ipath
        {
            public readonly string name;
            public readonly float pivotX;
            public readonly float pivotY;
            public readonly float rotation ;
            public readonly float scaleX ;
            public readonly float scaleY ;
            public readonly float translationX ;
            public readonly float translationY;
            public Ipath[] subpaths;
            public vectorGroup(XmlNode xmlNode)
            {
                name = getNodeTypedValue<string>(xmlNode, "name");
                pivotX = getNodeTypedValue<float>(xmlNode, "pivotX");
                pivotY = getNodeTypedValue<float>(xmlNode, "pivotY");
                rotation = getNodeTypedValue<float>(xmlNode, "rotation");
                scaleX = getNodeTypedValue<float>(xmlNode, "scaleX");
                scaleY = getNodeTypedValue<float>(xmlNode, "scaleY");
                // These are read from the translateX and translateY attributes.
                translationX = getNodeTypedValue<float>(xmlNode, "translateX");
                translationY = getNodeTypedValue<float>(xmlNode, "translateY");
                subpaths = getSubPaths(xmlNode.ChildNodes);
            }

            public void Dispose()
            {
                // Disposes nested paths recursively through each child's Ipath Dispose.
                if (subpaths != null)
                {
                    foreach (var subpath in subpaths)
                        subpath.Dispose();
                    subpaths = null;
                }
            }
        }
    }
}
