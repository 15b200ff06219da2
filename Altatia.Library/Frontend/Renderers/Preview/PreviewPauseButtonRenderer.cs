using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers.Preview {
    /// <summary>
    /// The pause button of the taskbar thumbnail: the header's in white.
    /// </summary>
    internal sealed class PreviewPauseButtonRenderer : AbstractColorRenderer<PreviewPauseButtonRenderer> {
        /// <summary>
        /// One shared white icon draws every instance. The fixed base colour makes all instances
        /// equal.
        /// </summary>
        private static readonly IRenderer icon = new PauseButtonRenderer(0xFFFFFFFF);

        public PreviewPauseButtonRenderer() : base(0xFFFFFFFF) { }

        public override void Render(IDrawing drawing) {
            icon.Render(drawing);
        }
    }
}
