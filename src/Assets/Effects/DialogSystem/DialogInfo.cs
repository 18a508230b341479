/*
 * Serializable list of dialog elements, shown one at a time.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DialogInfo
{
	public List<DialogElem> dialogElems = new List<DialogElem>();
}
