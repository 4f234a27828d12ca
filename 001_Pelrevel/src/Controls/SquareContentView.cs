/*
 * Measures and lays out its content as a square. OnMeasure uses the smaller of the two
 * constraints, or the only one that is not negative. It measures the content in that square unless
 * both WidthRequest and HeightRequest are set. LayoutChildren then centres a square whose side is
 * the smaller of the given width and height.
 */
using System;
using Xamarin.Forms;

namespace Pelrevel.Controls
{
	public class SquareContentView : ContentView
	{
		protected override SizeRequest OnMeasure (double widthConstraint, double heightConstraint)
		{
			var width = this.WidthRequest;
			var height = this.HeightRequest;

            var measure = new SizeRequest();

            double constraint;

			if (widthConstraint < 0)
			{
				constraint = heightConstraint;
			}
			else if (heightConstraint < 0)
			{
				constraint = widthConstraint;
			}
			else
			{
				constraint = Math.Min(heightConstraint, widthConstraint);
			}

			// A value of -1 means no explicit request. Each axis uses its explicit request when
			// there is one, and otherwise the content's measured size.
			if (width == -1 || height == -1)
			{
				if (this.Content != null)
				{
                    measure = this.Content.Measure(constraint,constraint, MeasureFlags.IncludeMargins);
				}

			}

			return new SizeRequest
			{
                Request = new Size
				{
                    Width = width != -1 ? width : measure.Request.Width,
                    Height = height != -1 ? height : measure.Request.Height
				},
                Minimum = measure.Minimum
			};
		}

		protected override void LayoutChildren (double x, double y, double width, double height)
		{
            //layout a square within the constraint given
			var constraint = Math.Min(width,height);

			// Example: an area of 400 by 300 gives a 300 square shifted 50 to the right.
			base.LayoutChildren(x + (width - constraint)/2,y+ (height - constraint)/ 2,constraint,constraint);
		}
	}
}
