using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using online.common.services.iap;

namespace online.common.services.iap
{
	public sealed class DefaultParser : ITxProgramParser
	{
		public DefaultParser()
		{
		}

		#region ITxProgramParser implementation
		/// <summary>
		/// Parses a string program and generates a series of actions to run based on it.
		/// If fails to parse command, returns an empty action list.
		/// </summary>
		/// <returns>The parsed actions, or an empty list if parse failed.</returns>
		/// <param name="txProgram">Transaction program.</param>
		public List<ITransactionOpcode> Parse(string txProgram)
		{

			if (txProgram == null || txProgram == string.Empty)
				return new List<ITransactionOpcode>();
			//must satisfy: something("like", "so").something(value)....
			const string floatingPointOrIntegerPattern = @"[0-9]+(\.[0-9]+)?";
			// A name needs at least two characters: a letter followed by one or more letters or
			// digits.
			const string textPattern = @"(""([a-zA-Z][0-9a-zA-Z]+)"")|([a-zA-Z][0-9a-zA-Z]+)";
			const string opcodePattern = @"[a-zA-Z]+";

			const string strictTxPattern = @"opcode\((float|string)(,(string|float))*\)(\.opcode\((float|string)(,(string|float))*\))*";
			const string loosePattern = @"opcode\((float|string)(,(string|float))*\)";

			string strict = strictTxPattern.Replace ("float", floatingPointOrIntegerPattern).Replace ("string", textPattern).Replace ("opcode", opcodePattern);
			string loose = loosePattern.Replace ("float", floatingPointOrIntegerPattern).Replace ("string", textPattern).Replace ("opcode", opcodePattern);

			Regex strictExp = new Regex (strict);
			Regex looseExp = new Regex (loose);
			//strict expression must match completely
			Match strictMatch  = strictExp.Match (txProgram);
			// The pattern has no anchors, so this length check is what forces the whole program to
			// match. A match as long as the input can only start at index 0. Trailing text or a
			// stray space fails it.
			if (!strictMatch.Success || strictMatch.Length != txProgram.Length)
				return new List<ITransactionOpcode>();

			List<ITransactionOpcode> actionsToRun = new List<ITransactionOpcode> ();

			// Once the strict check passes, each loose match is one opcode call, taken in program
			// order.
			MatchCollection opCodes = looseExp.Matches (txProgram);
			foreach (Match opCode in opCodes) 
			{
				string  opCodeMatch = opCode.Value; 
				int opCodeMid = opCodeMatch.IndexOf ('(');
				string opCodeStr = opCodeMatch.Substring (0, opCodeMid);
				// For example, "credit(12,5)" splits into the name "credit" and the parameters
				// "12,5".
				string paramsMatch = opCodeMatch.Substring (opCodeMid).Trim(new []{')', '('});
				// Names match regardless of case. An unknown name, a wrong parameter count, quoted
				// text or a decimal value drops the whole program, so a partial program is never
				// returned.
				switch (opCodeStr.ToUpperInvariant())
				{
				case CreditOpcode.Name:
					{
						CreditOpcode op = new CreditOpcode();
						if (op.SetParams(paramsMatch.Split(new [] {','})))
							actionsToRun.Add(op);
						else
							return new List<ITransactionOpcode>();
					} break;
				case DebitOpcode.Name:
					{
						DebitOpcode op = new DebitOpcode();
						if (op.SetParams(paramsMatch.Split(new [] {','})))
							actionsToRun.Add (op);
						else
							return new List<ITransactionOpcode>();
					} break;
				default:
					{
						//no opcode with that name
						return new List<ITransactionOpcode>();
					}
				}
			}

			return actionsToRun;
		}
		#endregion
	}
}
