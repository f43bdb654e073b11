/*
 * Compound button built as a LinearLayout that inflates a vertical or horizontal layout holding an
 * image and a label. The attribute constructor reads the text, text position, colour, and enabled
 * and disabled drawables from styled attributes, then Initialize builds the views from those
 * fields. Initialize also wraps both drawables in a StateListDrawable, and DrawableStateChanged
 * drives which one is shown by forwarding this view's state to the image.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics.Drawables;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;

namespace com.dallanix.torlemex.logbook
{
	public class RTImageButton : LinearLayout
	{
		View v;

		ImageView i;

		TextView tv;
 
		int _textPos;

		string _text;

		Drawable _src;

		Drawable _srcDisabled;

		Color _color;

		StateListDrawable sl;

		bool _showText = true;

		/// <summary>
		/// This constructor leaves every setting at its field default: text position 0 gives the
		/// vertical layout, the label shows null text, and the state list holds null drawables.
		/// </summary>
		public RTImageButton(Context context) : base(context)
		{
			Initialize();
		}

		public override bool Enabled {
			get {
				return base.Enabled;
			}

			set {
				base.Enabled = value;
			}
		}

		public RTImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{

			Clickable = true;

			var a = context.Theme.ObtainStyledAttributes(
				attrs, Resource.Styleable.RTImageButton, 0, 0);

			try
			{
				// The integers are positions in the RTImageButton styleable array; a missing
				// show-text attribute gives false here, unlike the true field default.
				_showText = a.GetBoolean(2,
					false);
				_textPos = a.GetInteger(1,
					0);
				_text = a.GetString(5);

				_src = a.GetDrawable(3);
				_srcDisabled = a.GetDrawable(4);
				try
				{
					// If GetColor throws, the error is swallowed and _color keeps its default
					// value.
					_color = a.GetColor(0, 
					                    (int)global::Android.Graphics.Color.White);
				}catch(Exception)
			    {
			    }
		       

			}
			finally
			{
				if(a != null)
					a.Recycle();
			}

			Initialize();
		}

		protected override void DrawableStateChanged()
		{
			base.DrawableStateChanged();

			var states = GetDrawableState();
			i.SetImageState(states, false);
		}

		void Initialize() {
			var mInflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);

			// if text is at the bottom

			if(_textPos == 0) {
				v = mInflater.Inflate (Resource.Layout.RTImageButton_Vert, this, false);

			} else {

				v = mInflater.Inflate (Resource.Layout.RTImageButton_Horiz, this, false);
			}

			tv = v.FindViewById<TextView> (Resource.Id.buttonLabel);
			if(!_showText)
			{
				tv.Visibility = ViewStates.Gone;
			} else {
				tv.Text = _text;
			}
				
			tv.SetTextColor (_color);

			// Set up the state list dudes.
			sl = new StateListDrawable();
			sl.AddState(new int[]{global::Android.Resource.Attribute.StateEnabled}, _src);
			sl.AddState(new int[]{-global::Android.Resource.Attribute.StateEnabled }, _srcDisabled);
			sl.AddState(new int[]{global::Android.Resource.Attribute.DisableDependentsState, -global::Android.Resource.Attribute.StateFocused, -global::Android.Resource.Attribute.StatePressed, -global::Android.Resource.Attribute.StateFocused}, _srcDisabled);

			// set source
			i = v.FindViewById<ImageView>(Resource.Id.imageButton);
			i.SetImageDrawable (sl);
   
			// The image starts in the not-enabled state, showing the disabled drawable until
			// DrawableStateChanged pushes the real state.
			i.SetImageState(new []{-global::Android.Resource.Attribute.StateEnabled}, false);



			i.DuplicateParentStateEnabled = false;
			v.DuplicateParentStateEnabled = true;
			AddView(v);
			}

		
	

	}
}
