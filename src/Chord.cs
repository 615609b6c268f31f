/*
 * Holds Inspector-edited lists of named fret patterns and of tracks with title, artist, tempo and
 * tab text.
 */
using UnityEngine;
using System.Collections.Generic;

public class Chord : MonoBehaviour {
	#region CLASSES

	[System.Serializable]
	public class Composition {
		public string name;
		/// <summary>
		/// On a list, Unity's Range attribute clamps each element in the Inspector to -1 through 6.
		/// </summary>
		[Range(-1, 6)]
		public List<int> frets;
	}

	[System.Serializable]
	public class Track {
		public string title;
		public string artist;
		public int tempo;
		public string tabs;
	}


	#endregion //CLASSES

	public List<Composition> dict6;

	public List<Composition> dict4;

	public List<Track> trackList;
	public List<Track> trackBassList;
}
