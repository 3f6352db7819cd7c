/*
 * Paints a small black sort arrow near the right edge of the adorned element, pointing up for
 * ascending and down for descending. It ignores hit testing, so clicks pass through to the
 * element.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    public class SortAdorner : Adorner
    {
        private static Geometry ascendingGeometry = Geometry.Parse("M 0 4 L 3.5 0 L 7 4 Z");
        private static Geometry descendingGeometry = Geometry.Parse("M 0 0 L 3.5 4 L 7 0 Z");

        public ListSortDirection Direction { get; private set; }

        public SortAdorner(UIElement element, ListSortDirection direction)
            : base(element)
        {
            this.Direction = direction;
            this.IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            double width = AdornedElement.RenderSize.Width;
            // Widths below 40 are raised, so the arrow starts at least 25 from the left. For
            // example, width 100 and height 25 put the 7 by 4 triangle at x 85 to 92 and y 10 to
            // 14.
            if (width < 40.0)
                width = 40.0;

            TranslateTransform transform = new TranslateTransform(width - 15.0, (AdornedElement.RenderSize.Height - 5.0) / 2.0);
            drawingContext.PushTransform(transform);

            Geometry geometry = ascendingGeometry;
            if (this.Direction == ListSortDirection.Descending)
                geometry = descendingGeometry;

            drawingContext.DrawGeometry(Brushes.Black, null, geometry);
            drawingContext.Pop();
        }
    }
}
