/*
 * Loads an SVG image embedded as an assembly resource and turns its top-level path and circle
 * elements into geometry objects. Their coordinates are stored as fractions of the image's width
 * and height. The constructor parses the image once, and Create and Redye wrap the same shared
 * geometry list in renderers. These renderers differ only in the colour used for shapes without
 * their own fill. At render time each geometry multiplies its fractions by the drawing's current
 * size, so one parsed image scales to any target. Path data is reduced to a list of number arrays,
 * and the length of each array selects the path call to make.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using Altatia.GUI.Graphics;
using Altatia.Logging;

namespace Altatia.Frontend.Renderers
{
	/// <summary>
	/// This class parses the specified SVG format file from the assembly resource and
	/// converts it into commands for the low level GUI API drawing engine.
	/// The SVG format is way too complex to support it at all, so this parser supports
	/// only the bare minimum which is used by the application.
	/// </summary>
	internal sealed class SvgParser
	{
		/// <summary>
		/// A shape with an optional RGBA fill; a null fill means the renderer's default colour is
		/// used at draw time.
		/// </summary>
		abstract class SvgGeometry
		{
			private readonly uint? color;

			internal abstract void Render(IDrawing drawing, uint defaultColor);

			internal SvgGeometry(uint? color)
			{
				this.color = color;
			}

			protected uint? Color { get { return this.color; } }
		}

		sealed class SvgPath : SvgGeometry
		{
			/// <summary>
			/// Each entry holds 2 values for a line end, 6 for a cubic curve (two control points
			/// and an end point), or 0 to start a new subpath; all values are fractions of the
			/// image size.
			/// </summary>
			private readonly List<double[]> segments;

			internal SvgPath(uint? color, List<double[]> segments)
				: base(color)
			{
				this.segments = segments;
			}

			internal override void Render(IDrawing drawing, uint defaultColor)
			{
				int width = drawing.Width;
				int height = drawing.Height;
				IPath path = (this.Color != null) ? drawing.CreatePath(this.Color.Value) : drawing.CreatePath(defaultColor);
				foreach (double[] segment in this.segments)
				{
					switch (segment.Length)
					{
					case 0:
						// Later points go to the path object returned by Intersection, not to the
						// previous one.
						path = path.Intersection();
						break;
					case 2:
						path.Add(segment[0] * width, segment[1] * height);
						break;
					case 4:
						path.Add(segment[0] * width, segment[1] * height, segment[2] * width, segment[3] * height);
						break;
					case 6:
						path.Add(segment[0] * width, segment[1] * height, segment[2] * width, segment[3] * height, segment[4] * width, segment[5] * height);
						break;
					default:
						// The unsupported segment is logged and skipped, and rendering carries on
						// with the next one.
						Logger.Error("SVG renderer does not support path segments with {} values", segment.Length);
						break;
					}
				}
			}
		}

		sealed class SvgCircle : SvgGeometry
		{
			// All parameters are based on a unit value (width = height = 1.0)
			private readonly double centerX, centerY, radius;

			internal SvgCircle(uint? color, double centerX, double centerY, double radius)
				: base(color)
			{
				this.centerX = centerX;
				this.centerY = centerY;
				this.radius = radius;
			}

			internal override void Render(IDrawing drawing, uint defaultColor)
			{
				// A circle is scaled by the smaller drawing side, and centre and radius all use
				// that one size, so it is never stretched into an ellipse.
				int size = Math.Min(drawing.Width, drawing.Height);
				drawing.CreateCircle(this.centerX * size, this.centerY * size, this.radius * size, this.Color ?? defaultColor);
			}
		}

		sealed class SvgRenderer : IRedyeableRenderer, IRenderer
		{
			private readonly IList<SvgGeometry> geometries;
			private readonly uint defaultColor;

			internal SvgRenderer(IList<SvgGeometry> geometries, uint defaultColor)
			{
				this.geometries = geometries;
				this.defaultColor = defaultColor;
			}

			public IRedyeableRenderer Redye(uint color)
			{
				// The new renderer shares the parsed geometry list; only the default colour
				// differs, so nothing is parsed again.
				return new SvgRenderer(this.geometries, color);
			}

			public void Render(IDrawing drawing)
			{
				foreach (SvgGeometry geometry in this.geometries)
				{
					geometry.Render(drawing, this.defaultColor);
				}
			}
		}

		/// <summary>
		/// Resource names are built from this namespace plus ".Images", the image name and ".svg";
		/// e.g. the name "close" gives Altatia.Frontend.Renderers.Images.close.svg.
		/// </summary>
		private static readonly string NAMESPACE_ICONS = typeof(SvgParser).Namespace + ".Images";
		private static readonly double[] INTERSECTION = new double[0];

		private readonly IList<SvgGeometry> geometries;

		internal SvgParser(string name)
		{
			this.geometries = new List<SvgGeometry>();
			string resourceName = SvgParser.NAMESPACE_ICONS + "." + name + ".svg";
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
			{
				XmlDocument document = new XmlDocument();
				// With no resolver set, external references such as a DTD are not fetched while
				// loading.
				document.XmlResolver = null;
				document.Load(stream);
				XmlElement root = document.DocumentElement;
				// The root needs plain numeric width and height attributes; a missing attribute or
				// a unit suffix makes these lines throw.
				double width = ToDouble(root.Attributes["width"].Value);
				double height = ToDouble(root.Attributes["height"].Value);
				foreach (XmlNode node in root.ChildNodes)
				{
					XmlAttribute fillAttribute = node.Attributes["fill"];
					// Only fills of the form "#RRGGBB" are understood; any other value, or no
					// fill, leaves the shape on the default colour.
					uint? fill = (fillAttribute != null) ? ToColor(fillAttribute.Value) : null;
					if (fill != null)
					{
						XmlAttribute opacityAttribute = node.Attributes["fill-opacity"];
						if (opacityAttribute != null)
						{
							// The parsed fill always ends in 0xFF, so the AND keeps the RGB bytes
							// and replaces the alpha with the opacity byte; e.g. #FF8000 at 0.5
							// gives 0xFF8000FF & 0xFFFFFF80 = 0xFF800080.
							fill &= 0xFFFFFF00 + SvgParser.ToOpacity(opacityAttribute.Value);
						}
					}
					if (SvgParser.Equals("path", node.Name))
					{
						List<double[]> segments = SvgParser.Parse(node.Attributes["d"].Value, width, height);
						this.geometries.Add(new SvgPath(fill, segments));
					}
					else if (SvgParser.Equals("circle", node.Name))
					{
						double centerX = ToDouble(node.Attributes["cx"].Value) / width;
						double centerY = ToDouble(node.Attributes["cy"].Value) / height;
						// The radius is normalised by the image width alone.
						double radius = ToDouble(node.Attributes["r"].Value) / width;
						this.geometries.Add(new SvgCircle(fill, centerX, centerY, radius));
					}
				}
			}
		}

		internal IRedyeableRenderer Create(uint defaultColor)
		{
			return new SvgRenderer(this.geometries, defaultColor);
		}

		/// <summary>
		/// Tracks the current point in x and y as fractions, so relative commands can add to it. A
		/// token that is not a single letter reuses the previous command. After M or m that
		/// previous command is L or l, so further pairs draw lines. Example: with width and height
		/// 20, "M 0 0 L 10 0 10 10" gives [0,0], [0.5,0], [0.5,0.5].
		/// </summary>
		private static List<double[]> Parse(string path, double width, double height)
		{
			List<double[]> values = new List<double[]>();
			int v = 0;
			string[] tokens = path.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
			string previous = null;
			double x = 0.0, y = 0.0;
			while (v < tokens.Length)
			{
				int first = v;
				string letter = tokens[v++];
				// When no command has been seen yet, previous is null and no case matches, so the
				// number is skipped.
				if (letter.Length != 1 || !SvgParser.IsValid(letter[0]))
				{
					--v;
					letter = previous;
				}
				switch (letter)
				{
				case "Z":
				case "z":
					break;
				case "M":
					if (values.Count > 0)
					{
						// A move that follows earlier segments starts a new subpath, marked by the
						// shared empty array.
						values.Add(SvgParser.INTERSECTION);
					}
					letter = "L";
					goto case "L";
				case "m":
					if (values.Count > 0)
					{
						values.Add(SvgParser.INTERSECTION);
					}
					letter = "l";
					goto case "l";
				case "H":
					x = ToDouble(tokens[v++]) / width;
					values.Add(new double[] { x, y });
					break;
				case "h":
					x = x + ToDouble(tokens[v++]) / width;
					values.Add(new double[] { x, y });
					break;
				case "V":
					y = ToDouble(tokens[v++]) / height;
					values.Add(new double[] { x, y });
					break;
				case "v":
					y = y + ToDouble(tokens[v++]) / height;
					values.Add(new double[] { x, y });
					break;
				case "L":
					x = ToDouble(tokens[v++]) / width;
					y = ToDouble(tokens[v++]) / height;
					values.Add(new double[] { x, y });
					break;
				case "l":
					x = x + ToDouble(tokens[v++]) / width;
					y = y + ToDouble(tokens[v++]) / height;
					values.Add(new double[] { x, y });
					break;
				case "C":
					{
						double x1 = ToDouble(tokens[v++]) / width;
						double y1 = ToDouble(tokens[v++]) / height;
						double x2 = ToDouble(tokens[v++]) / width;
						double y2 = ToDouble(tokens[v++]) / height;
						x = ToDouble(tokens[v++]) / width;
						y = ToDouble(tokens[v++]) / height;
						values.Add(new double[] { x1, y1, x2, y2, x, y });
						break;
					}
				case "c":
					{
						double x1 = x + ToDouble(tokens[v++]) / width;
						double y1 = y + ToDouble(tokens[v++]) / height;
						double x2 = x + ToDouble(tokens[v++]) / width;
						double y2 = y + ToDouble(tokens[v++]) / height;
						x = x + ToDouble(tokens[v++]) / width;
						y = y + ToDouble(tokens[v++]) / height;
						values.Add(new double[] { x1, y1, x2, y2, x, y });
						break;
					}
				}
				previous = letter;
				// numbers that no command takes (after a close or an unsupported command) are skipped
				v = Math.Max(v, first + 1);
			}
			return values;
		}

		private static uint? ToColor(string value)
		{
			uint colorValue = 0;
			if (value.Length == 7 && UInt32.TryParse(value.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out colorValue))
			{
				// Shifts RGB into the top three bytes and sets full alpha; e.g. "#FF8000" becomes
				// 0xFF8000FF.
				return colorValue << 8 | 0xFF;
			}
			return null;
		}

		private static uint ToOpacity(string value)
		{
			double opacityValue = 0.0;
			if (Double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out opacityValue))
			{
				// Scales 0..1 to a byte; Convert.ToUInt32 rounds to the nearest value with ties to
				// even, so 0.5 gives 128, while an unparsable value counts as opaque.
				return Convert.ToUInt32(0xFF * opacityValue);
			}
			return 0xFF;
		}

		private static int? ToInt(string value)
		{
			int intValue = 0;
			if (Int32.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
			{
				return intValue;
			}
			return null;
		}

		private static double ToDouble(string value)
		{
			return Double.Parse(value, CultureInfo.InvariantCulture);
		}

		private static bool Equals(string first, string second)
		{
			// The comparison is ordinal, so element names are case-sensitive and "Path" is not
			// recognised.
			return first.Equals(second, StringComparison.Ordinal);
		}

		private static bool IsValid(char letter)
		{
			// Only a single ASCII letter is treated as a command; tokens such as "-3" or "1e2" are
			// longer and are read as coordinates.
			return (letter >= 'a' && letter <= 'z') || (letter >= 'A' && letter <= 'Z');
		}
	}
}
