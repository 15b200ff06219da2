/*
 * Renders named SVG icons into a drawing that records colours, figure counts and coordinates. It
 * also calls the private static Parse through reflection to feed it path data with stray
 * separators or an unsupported command. RecordingDrawing returns itself as the IPath, so the
 * points of every path land in one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Altatia.Frontend.Renderers;
using Altatia.GUI.Graphics;
using Xunit;

namespace Altatia.Tests.Frontend
{
    public class SvgParserTest
    {
        /// <summary>Records what a renderer draws.</summary>
        private sealed class RecordingDrawing : IDrawing, IPath
        {
            internal readonly List<uint> Colors = new List<uint>();
            internal readonly List<double> Coordinates = new List<double>();
            internal int Figures;

            public int Width => 48;

            public int Height => 48;

            public ICircle CreateCircle(double centerX, double centerY, double radius, uint color)
            {
                Colors.Add(color);
                Figures++;
                // A circle is recorded as its bounding box, so its extent is range-checked like
                // path points.
                Coordinates.AddRange(new[] { centerX - radius, centerY - radius, centerX + radius, centerY + radius });
                return null;
            }

            public IPath CreatePath(uint color)
            {
                Colors.Add(color);
                Figures++;
                return this;
            }

            public IPath Intersection()
            {
                Figures++;
                return this;
            }

            public IPath Add(double x, double y)
            {
                Coordinates.AddRange(new[] { x, y });
                return this;
            }

            public IPath Add(double controlX, double controlY, double x, double y)
            {
                Coordinates.AddRange(new[] { controlX, controlY, x, y });
                return this;
            }

            public IPath Add(double startControlX, double startControlY, double endControlX, double endControlY, double x, double y)
            {
                Coordinates.AddRange(new[] { startControlX, startControlY, endControlX, endControlY, x, y });
                return this;
            }
        }

        [Theory]
        [InlineData("Volume")]
        [InlineData("Shuffle")]
        [InlineData("Repeat")]
        [InlineData("Search")]
        [InlineData("Genre")]
        [InlineData("Artist")]
        [InlineData("Settings")]
        public void IconRendersFiguresInsideTheDrawing(string name)
        {
            var drawing = new RecordingDrawing();

            new SvgParser(name).Create(0x333333FF).Render(drawing);

            Assert.True(drawing.Figures > 0);
            Assert.True(drawing.Coordinates.Count >= 6);
            Assert.All(drawing.Colors, color => Assert.Equal(0x333333FFu, color));
            // Every coordinate stays within the 48 by 48 drawing, and at least one lies past the
            // middle, so the figures reach beyond the centre.
            Assert.All(drawing.Coordinates, value => Assert.InRange(value, 0, 48));
            Assert.Contains(drawing.Coordinates, value => value > 24);
        }

        [Theory]
        [InlineData("M 0 0 L 24 24 Z ")]
        [InlineData("M 0,0  L 24,24 Z")]
        [InlineData("M 0 0 Q 12 0 24 24 L 24 24")]
        public async Task PathWithStraySeparatorsOrAnUnsupportedCommandIsParsed(string data)
        {
            MethodInfo parse = typeof(SvgParser).GetMethod("Parse", BindingFlags.NonPublic | BindingFlags.Static);
            // Parse runs on a worker so a looping parser fails after five seconds instead of
            // blocking the run. It takes the path data followed by a width and height of 48.
            var task = Task.Run(() => (List<double[]>)parse.Invoke(null, new object[] { data, 48.0, 48.0 }));

            Assert.Same(task, await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(5)))); // else the parser hangs
            // Points come out divided by the size, so 24 over 48 gives 0.5. Z adds no point and
            // the Q segment with its numbers is dropped, leaving only the move point and the line
            // point.
            Assert.Equal(new[] { 0.0, 0.0, 0.5, 0.5 }, (await task).SelectMany(segment => segment));
        }
    }
}
