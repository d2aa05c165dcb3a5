using System;
using System.Collections.Generic;

namespace Brainfuck 
{
	class Brainfuck
	{
		char [] mem;
		int mp;
		byte[]com;
		int ip;
		int EOF;

		public List<byte> input;
		public List<char> output;

		public Brainfuck(byte[] bytes)
		{
			_Init (bytes);
		}

		public Brainfuck(string s)
		{
			var arr_bytes = new List<byte> ();

			// Every character yields exactly one byte, so com.Length equals s.Length. Other
			// characters than the eight commands yield 0xFF, which Run passes over.
			foreach (var c in s.ToCharArray()) 
			{
				byte b = 0xFF;

				switch (c) 
				{
				case '>':
					b = 0x00;
					break;
				case '<':
					b = 0x01;
					break;
				case '+':
					b = 0x02;
					break;
				case '-':
					b = 0x03;
					break;
				case '.':
					b = 0x04;
					break;
				case ',':
					b = 0x05;
					break;
				case '[':
					b = 0x06;
					break;
				case ']':
					b = 0x07;
					break;
				}
				arr_bytes.Add (b);
			}
			_Init (arr_bytes.ToArray ());
		}

		void _Init(byte[] bytes)
		{
			// Cells are char, so + and - wrap at 16 bits: 0 minus 1 gives 65535, not 255.
			mem = new char[30000];
			mp = 0;
			com = bytes;
			EOF = com.Length;
			output = new List<char> ();
		}
		public void Run()
		{
			for (;ip < EOF; ip++) 
			{
				switch (com [ip]) {
				case 0x00:
					mp++;
					break;
				case 0x01:
					mp--;
					break;
				case 0x02:
					mem [mp]++;
					break;
				case 0x03:
					mem [mp]--;
					break;
				case 0x04:
					output.Add (mem [mp]);
					break;
				case 0x05:
					try {
						// Reading with no input left stores 0.
						if (input.Count == 0) {
							mem [mp] = (char)0;
							break;
						}
						mem [mp] = (char)input[0];
						input.RemoveAt(0);
						break;
					} catch (Exception e) {
						throw e;
					}
				case 0x06:
					// ip stops on the matching 0x07, past the pairs nested inside, and the loop's
					// ip++ then moves past it.
					if (mem [mp] == 0)
						for (int depth = 1; depth > 0;) {
							ip++;
							depth += com [ip] == 0x06 ? 1 : com [ip] == 0x07 ? -1 : 0;
						}
					break;
				case 0x07:
					// ip stops on the matching 0x06, and ip++ resumes just after it.
					if (mem [mp] != 0)
						for (int depth = 1; depth > 0;) {
							ip--;
							depth += com [ip] == 0x07 ? 1 : com [ip] == 0x06 ? -1 : 0;
						}
					break;
				}
			}
		}
	}
}
