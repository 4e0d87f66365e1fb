namespace Elnenor.Library
{
	public class ObmenoCopySettings
	{
        public int BlockSize { get; set; }
        public int SleepTime { get; set; }

		public ObmenoCopySettings()
		{
			
		}
        /// <summary>
        /// Clones a ObmenoCopySettings instance.
        /// </summary>
        /// <returns>Returns a clone of <see cref="ObmenoCopySettings"/>.</returns>
        public ObmenoCopySettings Clone()
        {
            // The copy is shallow, which for these two int properties makes it a full independent
            // copy.
            return (ObmenoCopySettings)this.MemberwiseClone();
        }
	}
}
