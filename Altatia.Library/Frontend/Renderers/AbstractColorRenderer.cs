using Altatia.GUI.Graphics;

namespace Altatia.Frontend.Renderers {
    /// <summary>
    /// Base of the renderers that draw in the colours they are given: renderers of one type and colours are equal,
    /// so that the toolkit caches their drawing once (<see cref="ICacheable{T}"/>).
    /// </summary>
    internal abstract class AbstractColorRenderer<T> : IRenderer, ICacheable<T> where T : AbstractColorRenderer<T> {
        /// <summary>
        /// Equality and hash use only these two values; a subclass with further state must add it
        /// to both.
        /// </summary>
        protected readonly uint color;
        protected readonly uint background;

        protected AbstractColorRenderer(uint color, uint background = 0) {
            this.color = color;
            this.background = background;
        }

        public abstract void Render(IDrawing drawing);

        protected static void PaintRectangle(IDrawing drawing, uint fill, double x, double y, double width, double height) {
            drawing.CreatePath(fill).Add(x, y).Add(x + width, y).Add(x + width, y + height).Add(x, y + height);
        }

        public bool Equals(T obj) {
            return obj != null && obj.color == color && obj.background == background;
        }

        public override bool Equals(object obj) {
            // An object of another type is never equal, because the cast yields null.
            return Equals(obj as T);
        }

        /// <summary>
        /// The multiplication wraps in uint before the cast. With background 0 the hash is the
        /// colour alone.
        /// </summary>
        public override int GetHashCode() {
            return (int) (color ^ (background * 31));
        }
    }
}
