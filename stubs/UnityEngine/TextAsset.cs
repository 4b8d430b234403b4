// Stand-in for Unity's TextAsset: a text file in Resources (NGUI's Localization reads its built-in dictionary from one).
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; }
		public byte[] bytes { get { return Encoding.UTF8.GetBytes(text); } }
	}
}
