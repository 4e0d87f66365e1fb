using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Elnenor
{
    /// <summary>
    /// Renders the SMPTE linear timecode of TimeCode into the current framebuffer: the 80-bit frame
    /// (BCD time, binary groups, flags, sync word) in biphase mark, drawn across Width columns of
    /// Height rows. A column in a high half-bit is drawn in white, or in BinaryGroupColor for the bits
    /// of the binary groups; a low one is black. Pixels are stored top row first, channel order blue,
    /// green, red, alpha.
    /// </summary>
    public partial class LTCRenderer
    {
        private LTCTimeCode timecode_;

        public LTCLayout Layout { get; } = new LTCLayout();

        public bool IsInitialized { get; private set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public Color BinaryGroupColor { get; set; } = Color.White;

        /// <summary>
        /// The timecode to render; its frame rate becomes the renderer's.
        /// </summary>
        public LTCTimeCode TimeCode
        {
            get { return timecode_; }
            set
            {
                timecode_ = value;
                fr_num_ = value.RateNumerator;
                fr_den_ = value.RateDenominator;
            }
        }

        public void Initialize()
        {
            IsInitialized = true;
        }

        /// <summary>
        /// Frees the framebuffer; rendering waits for the next Initialize.
        /// </summary>
        public unsafe void Shutdown()
        {
            Module1.FreeFramebuffer(renderer_);
            IsInitialized = false;
        }

        /// <summary>
        /// Sizes the framebuffer for Width, Height and the layout's current bits a pixel.
        /// </summary>
        internal unsafe void AllocateFramebuffer()
        {
            int channels = Layout.CurrentFramebufferBits / 8;
            int size = Width * Height * channels;
            renderer_->channels = (byte)channels;
            if (renderer_->size != size)
            {
                Module1.FreeFramebuffer(renderer_);
                renderer_->framebuffer = (byte*)Module1.@new((ulong)size);
                renderer_->size = size;
            }
        }

        /// <summary>
        /// Renders the current timecode and returns the framebuffer's bytes.
        /// </summary>
        public unsafe byte[] RenderFramebuffer()
        {
            if (!IsInitialized)
                throw new InvalidOperationException("The LTC renderer is not initialized.");
            AllocateFramebuffer();
            if (renderer_->size == 0)
                return new byte[0];
            bool[] halfBits = BiphaseMark(EncodeFrame());
            int channels = renderer_->channels;
            byte* row = renderer_->framebuffer;
            for (int x = 0; x < Width; x++)
            {
                int half = x * halfBits.Length / Width;
                Color color = !halfBits[half] ? Color.Black : IsBinaryGroupBit(half / 2) ? BinaryGroupColor : Color.White;
                byte[] pixel = { color.B, color.G, color.R, color.A };
                for (int c = 0; c < channels && c < pixel.Length; c++)
                    row[x * channels + c] = pixel[c];
            }
            int stride = Width * channels;
            for (int y = 1; y < Height; y++)
                Buffer.MemoryCopy(row, row + y * stride, stride, stride);
            byte[] result = new byte[renderer_->size];
            Marshal.Copy((IntPtr)renderer_->framebuffer, result, 0, result.Length);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// The 80 bits of the LTC frame, bit 0 first. Binary groups and their flags are 0. The
        /// polarity bit makes the count of zeros even, so every frame starts at the same level; at
        /// 25 frames a second it is bit 59, else bit 27.
        /// </summary>
        private bool[] EncodeFrame()
        {
            bool[] bits = new bool[80];
            LTCTimeCode tc = timecode_;
            PutBcd(bits, 0, 4, tc.Frames % 10);
            PutBcd(bits, 8, 2, tc.Frames / 10);
            bits[10] = tc.DropFrame;
            PutBcd(bits, 16, 4, tc.Seconds % 10);
            PutBcd(bits, 24, 3, tc.Seconds / 10);
            PutBcd(bits, 32, 4, tc.Minutes % 10);
            PutBcd(bits, 40, 3, tc.Minutes / 10);
            PutBcd(bits, 48, 4, tc.Hours % 10);
            PutBcd(bits, 56, 2, tc.Hours / 10);
            // Sync word, bits 64 to 79: 0011 1111 1111 1101.
            for (int i = 66; i < 80; i++)
                bits[i] = i != 78;
            int ones = 0;
            foreach (bool bit in bits)
                if (bit) ones++;
            bool pal = fr_den_ != 0 && fr_num_ == 25 * fr_den_;
            bits[pal ? 59 : 27] = ones % 2 == 1;
            return bits;
        }

        private static void PutBcd(bool[] bits, int start, int count, int value)
        {
            for (int i = 0; i < count; i++)
                bits[start + i] = ((value >> i) & 1) != 0;
        }

        /// <summary>
        /// Two half-bits a bit: the level changes at the start of every bit, and again in its middle
        /// for a 1. The frame starts from the low level.
        /// </summary>
        private static bool[] BiphaseMark(bool[] bits)
        {
            bool[] halves = new bool[bits.Length * 2];
            bool level = false;
            for (int i = 0; i < bits.Length; i++)
            {
                level = !level;
                halves[2 * i] = level;
                if (bits[i])
                    level = !level;
                halves[2 * i + 1] = level;
            }
            return halves;
        }

        /// <summary>
        /// The binary groups are the four bits after each of the eight time digits.
        /// </summary>
        private static bool IsBinaryGroupBit(int bit)
        {
            return bit < 64 && (bit / 4) % 2 == 1;
        }
    }
}
