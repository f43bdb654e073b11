/*
 * Draws a red targeting mark over a LinearLayout. Strokes 4 pixels wide, inset 4 pixels from each
 * edge, cover only the outer thirds of that edge and form corner brackets, while two diagonals
 * form a cross in the middle. Initialize turns drawing on, without which a LinearLayout would skip
 * OnDraw.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics.Drawables;
using Android.Content.Res;
using Android.Graphics;

namespace com.dallanix.torlemex.logbook
{
	public class RTTarget : LinearLayout
	{
		View v;

		ImageView i;

		TextView tv;
 
		int _textPos;

		string _text;

		Drawable _src;

		Drawable _srcDisabled;

		StateListDrawable sl;

		bool _showText = true;

		public RTTarget(Context context) : base(context)
		{
			Initialize();
		}
	
		public RTTarget(Context context, IAttributeSet attrs) : base(context, attrs)
		{

			Clickable = true;

		
			Initialize();
		}

		/// <summary>
		/// Each edge gets two strokes, over its first and last thirds; for a 300-pixel width the
		/// top strokes run from x 0 to 100 and from 200 to 300. A new Paint is made for every line.
		/// </summary>
		protected override void OnDraw(Canvas canvas)
		{

			// draw 4 pixel lines at each location
			 
			// 1 top left

			canvas.DrawLine(0,4,Width / 3f, 4, new Paint() { AntiAlias = true, StrokeWidth = 4, Color = Color.Red });

			// 2 top right

			canvas.DrawLine(2 * (Width / 3f), 4, Width, 4, new Paint() { AntiAlias = true, StrokeWidth = 4, Color = Color.Red  });

			// 3 bottom left

			canvas.DrawLine(0, Height -4, Width / 3f, Height-4,  new Paint() { AntiAlias = true, StrokeWidth = 4, Color = Color.Red  });

			// 4 bottom right

			canvas.DrawLine(2 * (Width / 3f), Height-4, Width, Height-4,  new Paint() { AntiAlias = true, StrokeWidth = 4, Color = Color.Red  });

			// 5 left top

			canvas.DrawLine(4, 0, 4, Height / 3f, new Paint() { AntiAlias = true, StrokeWidth = 4, Color = Color.Red });

			// 6 leff bottom

			canvas.DrawLine(4, 2 *(Height / 3f), 4, Height,  new Paint() { AntiAlias = true, StrokeWidth = 4, Color = Color.Red  });

			// 7 right top

			canvas.DrawLine(Width - 4, 0, Width-4, Height / 3f,  new Paint() { AntiAlias = true, StrokeWidth = 4, Color = Color.Red  });

			// 8 right bottom

			canvas.DrawLine(Width - 4, 2 * (Height / 3f), Width-4, Height,  new Paint() { AntiAlias = true, StrokeWidth = 4, Color = Color.Red  });

			// crosshair

			// x1 y1 => 2/6, 2/6
			// x2 y2 => 4/6, 4/6

			float x1 = 2*(Width / 6f);

			// y1 also derives from Width, so the cross spans a square from Width/3 to 2·Width/3 on
			// both axes; a width of 300 gives the points 100 and 200, whatever the Height.
			float y1 = 4*(Width / 6f);

			canvas.DrawLine(x1, x1, y1, y1,  new Paint() { AntiAlias = true, StrokeWidth = 4, Color = Color.Red  });

			// 2nd line reverse

			canvas.DrawLine(x1, y1, y1, x1,  new Paint() { AntiAlias = true, StrokeWidth = 4, Color = Color.Red  });

			base.OnDraw(canvas);
		}

		protected override void DrawableStateChanged()
		{
			base.DrawableStateChanged();
		}

		void Initialize() {
			SetWillNotDraw(false);
			}

		
	

	}
}
