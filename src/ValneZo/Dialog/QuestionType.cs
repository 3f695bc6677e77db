/*
 * Three dialog question kinds, Oliver, Waba and Image, numbered 0 to 2.
 */
using UnityEngine;

namespace ValneZo.Dialog
{
	public enum QuestionType{
		Oliver,
		Waba,
		Image
	}
}
