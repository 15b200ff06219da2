using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers.Preview {
    /// <summary>
    /// The play button of the taskbar thumbnail: the header's in white.
    /// </summary>
    internal sealed class PreviewPlayButtonRenderer : AbstractColorRenderer<PreviewPlayButtonRenderer> {
        /// <summary>
        /// One shared white icon draws every instance. The fixed base colour makes all instances
        /// equal.
        /// </summary>
        private static readonly IRenderer icon = new PlayButtonRenderer(0xFFFFFFFF);

        public PreviewPlayButtonRenderer() : base(0xFFFFFFFF) { }

        public override void Render(IDrawing drawing) {
            icon.Render(drawing);
        }
    }
}
