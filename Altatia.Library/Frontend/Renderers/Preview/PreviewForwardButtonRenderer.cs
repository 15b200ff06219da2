using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers.Preview {
    /// <summary>
    /// The forward button of the taskbar thumbnail: the header's in white.
    /// </summary>
    internal sealed class PreviewForwardButtonRenderer : AbstractColorRenderer<PreviewForwardButtonRenderer> {
        /// <summary>
        /// One shared white icon draws every instance. The fixed base colour makes all instances
        /// equal.
        /// </summary>
        private static readonly IRenderer icon = new ForwardButtonRenderer(0xFFFFFFFF);

        public PreviewForwardButtonRenderer() : base(0xFFFFFFFF) { }

        public override void Render(IDrawing drawing) {
            icon.Render(drawing);
        }
    }
}
