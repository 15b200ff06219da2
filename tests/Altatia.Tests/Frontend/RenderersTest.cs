/*
 * Checks that renderers draw only in the colours they were built or redyed with, and that
 * renderers with equal colours compare and hash equal, which lets the toolkit's cache share them.
 * Colours are read from the calls a mocked drawing receives, not from the renderers themselves.
 */
using System.Linq;
using Altatia.Frontend.Renderers;
using Altatia.Frontend.Renderers.Preview;
using Altatia.GUI.Graphics;
using Moq;
using Xunit;

namespace Altatia.Tests.Frontend
{
    public class RenderersTest
    {
        /// <summary>
        /// Renders onto a 24 by 24 mock whose unset members return further mocks. It then collects
        /// the last argument of every Create call, which is the colour parameter of the IDrawing
        /// factory methods, keeping distinct values in order of first use.
        /// </summary>
        private static object[] Colors(IRenderer renderer)
        {
            var drawing = new Mock<IDrawing> { DefaultValue = DefaultValue.Mock };
            drawing.SetupGet(d => d.Width).Returns(24);
            drawing.SetupGet(d => d.Height).Returns(24);
            renderer.Render(drawing.Object);
            return drawing.Invocations.Where(call => call.Method.Name.StartsWith("Create")).Select(call => call.Arguments.Last()).Distinct().ToArray();
        }

        [Fact]
        public void IconsDrawInTheirColoursAndEqualOnesShareTheToolkitsCache()
        {
            Assert.Equal(new object[] { 0x12345678u }, Colors(new PlayingIconRenderer(0x333333FF).Redye(0x12345678)));
            Assert.Equal(new object[] { 0x6E6E6EFFu }, Colors(new BackwardButtonRenderer(0x6E6E6EFF)));
            // Distinct keeps first use, so the expected order shows the second constructor colour
            // being drawn before the first.
            Assert.Equal(new object[] { 0xDFDFDFFFu, 0x6E6E6EFFu }, Colors(new DefaultCoverRenderer(0x6E6E6EFF, 0xDFDFDFFF)));
            Assert.Equal(new object[] { 0xFFFFFFFFu }, Colors(new PreviewPauseButtonRenderer()));

            Assert.Equal(new SelectionRenderer(0xEFEFEFFF), new SelectionRenderer().Redye(0xEFEFEFFF));
            Assert.Equal(new SelectionRenderer(0xEFEFEFFF).GetHashCode(), new SelectionRenderer(0xEFEFEFFF).GetHashCode());
            Assert.NotEqual(new SelectionRenderer(0xEFEFEFFF), new SelectionRenderer(0x79BC49FF));
            Assert.NotEqual(new OverlayRenderer(0x333333FF, 0xEEEEEEBF), new OverlayRenderer(0x333333FF, 0xEEEEEEFF));
        }
    }
}
