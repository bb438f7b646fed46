/*
 * Console output sink for rule tests: a plain Log plus five coloured line writers.
 */
namespace RulesTest
{
	public interface IConsoleCallbacks
	{
		void Log (string text);

		void WriteLineGreen (string s);

		void WriteLineYellow (string s);

		void WriteLineBlue (string s);

		void WriteLineCyan (string s);

		void WriteLineRed (string s);
	}
}
