/*
 * Plays sounds rather than drawing: DoPlot never opens a render context. Each parameter's SoundUri
 * is loaded into one shared MediaPlayer and played from the start.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Privotec.Interface;

namespace Privotec.BusinessModule
{
    public class SoundVisual : DrawingVisual, ISoundVisual
    {
        public List<SoundParameter> Paramters { get; set; } = new List<SoundParameter>();
        private readonly MediaPlayer _mediaPlayer = new MediaPlayer();

        public void DoPlot()
        {
            if (Paramters == null) return;

            foreach (var parameter in Paramters)
            {
                if (_mediaPlayer is null)
                    continue;

                // Stopping and reopening for every entry means each later entry replaces the one
                // before it.
                _mediaPlayer.Stop();
                _mediaPlayer.Open(parameter.SoundUri);
                _mediaPlayer.Position = TimeSpan.Zero;
                _mediaPlayer.Play();
            }
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }
    }
}
