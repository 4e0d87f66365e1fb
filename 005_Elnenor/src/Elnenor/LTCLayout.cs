using System;

namespace Elnenor
{
    /// <summary>
    /// The framebuffers an LTCRenderer can render into, by name, and the bits a pixel of the current
    /// one has.
    /// </summary>
    public class LTCLayout
    {
        static readonly string[] s_Names = { "RGB24", "RGB32" };
        static readonly int[] s_Bits = { 24, 32 };

        public string[] Framebuffers
        {
            get { return (string[])s_Names.Clone(); }
        }

        public int CurrentFramebufferBits { get; set; } = 32;

        /// <summary>
        /// Makes the named framebuffer the current one and sizes the renderer's buffer for it.
        /// </summary>
        public void SetFramebuffer(LTCRenderer renderer, string name)
        {
            int index = Array.IndexOf(s_Names, name);
            if (index < 0)
                throw new ArgumentException("No framebuffer is named " + name + ".", nameof(name));
            CurrentFramebufferBits = s_Bits[index];
            renderer.AllocateFramebuffer();
        }
    }
}
