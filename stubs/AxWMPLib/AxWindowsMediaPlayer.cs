// Stand-in for the media player control (a host program that is not here): it takes the media's URL and
// shows which file it plays; no sound is played. OcxState, the control's saved settings, is kept as given.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AxWMPLib
{
    public class AxWindowsMediaPlayer : Control, ISupportInitialize
    {
        string m_URL = "";

        public AxWindowsMediaPlayer()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Black;
            ForeColor = Color.White;
        }

        public AxHost.State OcxState { get; set; }

        public string URL
        {
            get { return m_URL; }
            set
            {
                m_URL = value ?? "";
                Invalidate();
            }
        }

        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            string text = m_URL.Length == 0 ? "No media" : "\u25B6 Playing: " + Path.GetFileName(m_URL.Replace('\\', '/')) + "   (" + m_URL + ")";
            TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }
    }
}
