/*
 * Paints a check box entirely through a renderer object chosen on first paint. ObmenoCheckBox owns
 * the renderer and disposes it along with itself. The abstract base renderer runs CreateResources
 * once before the first paint, so every subclass Paint must call base.Paint before using its
 * resources. The normal renderer draws a glyph image and the text on the shared back color; the
 * button renderer hands off to ObmenoButtonRenderer for a pressed or raised button.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Elnenor.Forms.Utils;
using System.Drawing;

namespace Elnenor.Forms.Controls
{
    /// <summary>
    /// Check box painted by the renderers below: the button look when Appearance is Button,
    /// else the checked or unchecked glyph with the text beside it.
    /// </summary>
    public class ObmenoCheckBox : CheckBox
    {
        private ObmenoCheckBoxRenderer m_Renderer;

        protected override void OnPaint(PaintEventArgs pevent)
        {
            if (m_Renderer == null)
            {
                // Appearance is read only here, on the first paint, so changing it later keeps the
                // renderer already built. Building the normal renderer also rewrites the control's
                // BackColor and ForeColor at this point.
                m_Renderer = Appearance == Appearance.Button
                    ? (ObmenoCheckBoxRenderer)new ObmenoCheckBoxButtonRenderer(this)
                    : new ObmenoCheckBoxNormalRenderer(this);
            }
            // The base CheckBox painting is not called, so the renderer draws everything the
            // control shows.
            m_Renderer.Paint(pevent.Graphics, Checked);
        }

        protected override void Dispose(bool disposing)
        {
            // The renderer is released only on explicit disposal, not on a finalizer pass.
            if (disposing && m_Renderer != null)
                m_Renderer.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Holds the control it paints and manages resources that are created lazily and released once
    /// through Dispose.
    /// </summary>
    abstract class ObmenoCheckBoxRenderer : IDisposable
    {
        protected ButtonBase m_control;
        /// <summary>
        /// Set after the first CreateResources call so that later paints skip it.
        /// </summary>
        private bool isResourcedCreated = false;
        private bool m_isDisposed;

        public ObmenoCheckBoxRenderer(ButtonBase control)
        {
            m_control = control;
        }

        /// <summary>
        /// Called from Paint before the first drawing, not from the constructor, so the images are
        /// not loaded until the control is shown.
        /// </summary>
        public abstract void CreateResources();
        public abstract void DisposeResources();

        public virtual void Paint(Graphics graphics, bool isChecked)
        {
            if (!isResourcedCreated)
            {
                CreateResources();
                isResourcedCreated = true;
            }
        }

        /// <summary>
        /// The flag makes repeated Dispose calls run DisposeResources only once; it runs even if
        /// resources were never created.
        /// </summary>
        public void Dispose()
        {
            if (!m_isDisposed)
            {
                DisposeResources();
                m_isDisposed = true;
            }
        }
    }

    class ObmenoCheckBoxNormalRenderer : ObmenoCheckBoxRenderer
    {
        internal Image CheckedImage { get; set; }
        internal Image UncheckedImage { get; set; }

        public ObmenoCheckBoxNormalRenderer(ButtonBase control)
            : base(control)
        {
            m_control = control;
            // m_control is already set by the base constructor. Here the control's colors are
            // switched to the shared scheme as soon as the renderer is built.
            m_control.BackColor = ObmenoControlResources.ControlBackColor;
            m_control.ForeColor = ObmenoControlResources.TextColor;
        }

        public override void CreateResources()
        {
            // Images come from Properties.Resources, and DisposeResources leaves them alone.
            CheckedImage = Properties.Resources.CheckBox_Checked;
            UncheckedImage = Properties.Resources.CheckBox_Unchecked;
        }

        public override void DisposeResources()
        {
        }

        public override void Paint(Graphics graphics, bool isChecked)
        {
            base.Paint(graphics, isChecked);
            graphics.FillRectangle(ObmenoControlResources.ControlBackBrush, m_control.DisplayRectangle);

            // Puts the glyph's top 10 px above the vertical middle, so a 24 px tall control gets y
            // = 2; x is always 0.
            int imageY = (m_control.DisplayRectangle.Height / 2) - 10;
            if (isChecked)
            {
                graphics.DrawImageUnscaled(CheckedImage, 0, imageY);
            }
            else
            {
                graphics.DrawImageUnscaled(UncheckedImage, 0, imageY);
            }

            Rectangle textRect = m_control.DisplayRectangle;
            // Offset moves the text 20 px right of the glyph without shrinking it, so the text
            // rectangle reaches 20 px past the right edge.
            textRect.Offset(20, 0);
            TextFormatFlags flags = ObmenoUtils.CreateTextFormatFlags(
                m_control.TextAlign, m_control.UseMnemonic, m_control.AutoEllipsis);
            TextRenderer.DrawText(graphics, m_control.Text, m_control.Font,
                textRect, m_control.ForeColor, flags);
        }

        /// <summary>
        /// Static variant that clears a given area and draws the glyph at its top-left, independent
        /// of any control's rectangle.
        /// </summary>
        public static void DrawCheckBoxBox(Graphics graphics, bool isChecked, Rectangle area, Image imgChecked, Image imgUnchecked)
        {
            graphics.FillRectangle(ObmenoControlResources.ControlBackBrush, area);
            int imageY = area.Y;
            if (isChecked)
            {
                graphics.DrawImageUnscaled(imgChecked, area.X, imageY);
            }
            else
            {
                graphics.DrawImageUnscaled(imgUnchecked, area.X, imageY);
            }
        }
    }

    class ObmenoCheckBoxButtonRenderer : ObmenoCheckBoxRenderer
    {
        public ObmenoCheckBoxButtonRenderer(ButtonBase control)
            : base(control)
        {
            m_control = control;
        }

        public override void CreateResources()
        {

        }

        public override void DisposeResources()
        {

        }

        public override void Paint(Graphics graphics, bool isChecked)
        {
            base.Paint(graphics, isChecked);
            // Clears the display area first, then draws the button over the client rectangle.
            graphics.FillRectangle(ObmenoControlResources.ControlBackBrush, m_control.DisplayRectangle);

            // A checked box is drawn as a held-down button and an unchecked one as a raised
            // button.
            if (isChecked)
            {
                ObmenoButtonRenderer.DrawPressedState(graphics, m_control.ClientRectangle,
                    m_control.Text, m_control.Font, m_control.TextAlign, m_control.Image, m_control.ImageAlign,
                    m_control.UseMnemonic, m_control.AutoEllipsis, m_control.Enabled);
            }
            else
            {
                ObmenoButtonRenderer.DrawNormalState(graphics, m_control.ClientRectangle,
                    m_control.Text, m_control.Font, m_control.TextAlign, m_control.Image, m_control.ImageAlign,
                    m_control.UseMnemonic, m_control.AutoEllipsis, m_control.Enabled);
            }
        }
    }
}
