/*
 * Three currency counters; Add returns a new sum and leaves both operands unchanged.
 */
using System;
using UnityEngine;

[Serializable]
public class Money
{
		public int ingame = 0;
		public int real = 0;
		public int special=0;

		public Money ()
		{
		}

		public Money Add (Money money)
		{
				Money m = new Money ();
				m.ingame = ingame + money.ingame;
				m.real = real + money.real;
				m.special = special + money.special;
				return m;
		}

		public bool More(Money money){
				// Weights are 1e11 for real and 1e6 for special, so real 1 beats special 50,000.
				// Floats keep about seven digits, so with real 1, ingame 1 and 2 compare equal.
				float x = (float)real*1e+11f + (float)special*1e+06f + (float)ingame;
				float y = (float)money.real*1e+11f + (float)money.special*1e+06f + (float)money.ingame;
				if(x>y){
						return true;
				}
				return false;
		}

		public new string
				ToString ()
		{
				return "Money[ ingame=" + ingame + " real=" + real + " special=" + special + "]";
		}
}
