/*
 * Orders objects by the integer value of their text, so "10" sorts after "9"; non-numeric text
 * makes int.Parse throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Pokemon_Mystery_Gift_Editor
{
	public class Comparers
	{
		public class NumericComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				int a = int.Parse(x.ToString());
				int b = int.Parse(y.ToString());
				return a.CompareTo(b);
			}
		}
	}
}
