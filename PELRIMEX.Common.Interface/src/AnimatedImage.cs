/*
 * Shows a multi-frame bitmap resource as a WPF animation. The constructor converts every frame of
 * the resource into a WPF frame once. A dispatcher timer then steps through them while the control
 * is visible and stops when it is hidden.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace PELRIMEX.Common.Interface
{
    /// <summary>
    /// The "please wait" picture (Resources.Wait), playing its frames while it is visible.
    /// </summary>
    public class AnimatedImage : Image
    {
        private readonly List<BitmapSource> _lstFrames = new List<BitmapSource>();
        private readonly DispatcherTimer _objTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
        private int _iFrame;

        public AnimatedImage()
        {
            System.Drawing.Bitmap objBitmap = Properties.Resources.Wait;
            FrameDimension objDimension = new FrameDimension(objBitmap.FrameDimensionsList[0]);
            int iFrames = objBitmap.GetFrameCount(objDimension);
            for (int i = 0; i < iFrames; i++)
            {
                // SelectActiveFrame changes which frame Save writes, so each pass saves frame i.
                objBitmap.SelectActiveFrame(objDimension, i);
                using (MemoryStream objStream = new MemoryStream())
                {
                    objBitmap.Save(objStream, ImageFormat.Png);
                    objStream.Position = 0;
                    // OnLoad reads the stream now, before the using block disposes it.
                    _lstFrames.Add(BitmapFrame.Create(objStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad));
                }
            }
            Source = _lstFrames[0];
            Stretch = System.Windows.Media.Stretch.None;
            // The index wraps with modulo: with 8 frames it goes 6, 7, 0, 1.
            _objTimer.Tick += (sender, e) => Source = _lstFrames[_iFrame = (_iFrame + 1) % _lstFrames.Count];
            IsVisibleChanged += (sender, e) =>
            {
                // A single frame needs no timer, so a still picture gets no ticks.
                if ((bool)e.NewValue && _lstFrames.Count > 1)
                    _objTimer.Start();
                else
                    _objTimer.Stop();
            };
        }
    }
}
