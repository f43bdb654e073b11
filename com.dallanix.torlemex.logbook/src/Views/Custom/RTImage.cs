/*
 * ImageView with a bindable ImageBytes property. Setting the property decodes the encoded image
 * bytes into a bitmap and shows it.
 */
using MvvmCross.Droid.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Util;
using Android.Graphics.Drawables;
using Android.Graphics;

namespace com.dallanix.torlemex.logbook.Views.Custom
{
    public class RTImage : ImageView
    {
        View v;
        ImageView i;
        int _textPos;
        string _text;
        Drawable _src;
        Drawable _srcDisabled;
        byte[] _imageBytes;
        bool _showText = true;

        public RTImage(Context context)
            : base(context)
        {
        }

        public RTImage(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public byte[] ImageBytes
        {
            get { return _imageBytes; }
            // Setting null stores null but leaves the current image on screen. Bytes that
            // BitmapFactory cannot decode produce a null bitmap, which clears the image.
            set {
                _imageBytes = value;
                if (_imageBytes == null)
                    return;

                var bitmap = BitmapFactory.DecodeByteArray(_imageBytes, 0, _imageBytes.Length);
                SetImageBitmap(bitmap);
            }
        }
    }
}
