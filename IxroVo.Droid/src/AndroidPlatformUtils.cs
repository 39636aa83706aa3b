/*
 * Sets the status bar color on the current activity and builds nine-patch images from a hand-built
 * chunk. SetStatusBarColor goes through MainActivity when that is the current activity and
 * otherwise writes to the window directly. CreateFixedNinePatch takes its 84-byte chunk from
 * GetNinePatchByteBuffer.
 */
using Android.Graphics;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;

namespace IxroVo.Droid
{
    /// <summary>
    /// Provides access to Android specific features needed across applications.
    /// </summary>
    public class AndroidPlatformUtils : IAndroidPlatformUtils
    {
        //
        // Set the status bar color
        //
        public void SetStatusBarColor(Xamarin.Forms.Color color)
        {
            Android.App.Activity currentActivity = Xamarin.Essentials.Platform.CurrentActivity;

            // The pattern match succeeds only when the current activity is a MainActivity, which
            // then applies the color its own way.
            if (currentActivity as MainActivity is MainActivity rockActivity)
            {
                rockActivity.SetStatusBarColor(color.ToAndroid());
            }
            else
            {
                currentActivity.Window.SetStatusBarColor(color.ToAndroid());
            }
        }

        public static NinePatch CreateFixedNinePatch(Bitmap bitmap, int top, int left, int bottom, int right)
        {
            var chunk = GetNinePatchByteBuffer(top, left, bottom, right);
            // The bitmap is paired with the hand-built chunk, and no source name is given.
            return new NinePatch(bitmap, chunk, null);
        }

        public static byte[] GetNinePatchByteBuffer(int top, int left, int bottom, int right)
        {
            // The size 84 matches the writes below: 4 single bytes plus 20 four-byte ints (7
            // zeros, 4 padding values, then 2 and 7 ones), so 4 + 80 = 84. Native byte order is
            // used because the bytes are copied out raw.
            var buffer = Java.Nio.ByteBuffer.AllocateDirect(84).Order(Java.Nio.ByteOrder.NativeOrder());
            var one = 1;

            buffer.Put((sbyte)0x01)
            .Put((sbyte)0x02)
            .Put((sbyte)0x02)       //_divisions.length      2
            .Put((sbyte)0x09)       //_paddings.length      9

            .PutInt(0)              // skip  0
            .PutInt(0)              // skip  0

            .PutInt(0)              // skip  0
            .PutInt(0)              // skip  0

            .PutInt(0)              // skip  0
            .PutInt(0)              // skip  0

            .PutInt(0)              // skip  0

            // padding
            .PutInt(left)
            .PutInt(right)
            .PutInt(top)
            .PutInt(bottom)

            // skip 2
            .PutInt(one)
            .PutInt(one)

            // draw bounds
            .PutInt(one)
            .PutInt(one)
            .PutInt(one)
            .PutInt(one)
            .PutInt(one)
            .PutInt(one)
            .PutInt(one);


            var ninePatchBytes = new byte[84];
            // A direct buffer lives outside the managed heap, so its bytes are copied by address
            // into a managed array.
            System.Runtime.InteropServices.Marshal.Copy(buffer.GetDirectBufferAddress(), ninePatchBytes, 0, 84);

            return ninePatchBytes;
        }

    }
}
