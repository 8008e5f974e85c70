/*
 * A process-wide static list of controlled pieces, plus an enumerator over it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControlStack {
	public static List<GameObject> controlStack = new List<GameObject>();
	public static IEnumerator<GameObject> stackIEnumerator;
}
