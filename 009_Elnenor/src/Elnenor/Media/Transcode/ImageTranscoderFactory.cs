using System;
using System.Collections.Generic;
using Elnenor.MAM.Media.Transcode;

namespace Elnenor.Media.Transcode
{
	/// <summary>
	/// Hands out image transcoders: a new instance of the first registered type that can write the
	/// format asked for.
	/// </summary>
	public class ImageTranscoderFactory : IImageTranscoderFactory
	{
		readonly List<Type> m_Types = new List<Type>();

		public void RegisterTranscoder(Type typ)
		{
			if (!m_Types.Contains(typ))
				m_Types.Add(typ);
		}

		public IMtsImageTranscoder GetTranscoder(int format)
		{
			foreach (Type type in m_Types)
			{
				IMtsImageTranscoder transcoder = (IMtsImageTranscoder)Activator.CreateInstance(type);
				if (transcoder.CanTranscode(format))
					return transcoder;
				transcoder.Dispose();
			}
			return null;
		}
	}
}
