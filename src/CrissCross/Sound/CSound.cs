using System;
using System.IO;
using System.Media;

namespace Sound
{
	/// <summary>
	/// A sound from a WAV stream.
	/// </summary>
	public class CSound
	{
		private SoundPlayer player;

		// Constructor
		public CSound(Stream stream)
		{
			player = new SoundPlayer(stream);
		}

		// Play without waiting for the end
		public void Play()
		{
			player.Play();
		}
	}
}
