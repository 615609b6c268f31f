/*
 * Holds inspector-set references and state for a chord panel; it has only fields and no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ThreeChord : MonoBehaviour {
	public RectTransform rect;
	public Button btnClose;
	public List<Button> btnList;
	public List<string> chordList;
	public int numSelected;
	public bool isOpen;
}
