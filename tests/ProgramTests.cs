/*
 * Tests FannCS.Program's private static training jobs and its CSV reset by calling them through
 * reflection, and also runs the whole program as a child dotnet process. The constructor moves the
 * current directory into a new temporary directory, and Dispose moves it back and deletes it, so
 * relative file names in both the tests and the program resolve there. CopyTrain puts a training
 * file from the test output directory into that directory before a job runs. Each test then
 * inspects the report CSV and net files left in the directory and the net that a job returns.
 */
using FANNCSharp.Float;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace FannCS.Tests
{
	// The program works in the process's current directory, so each test runs in a fresh temporary
	// directory, and the tests of this one class run one after another.
	public class ProgramTests : IDisposable
	{
		private const string header = "Vrstvy;Vstupy;Skryte vrstvy;Vystupy;Neuronu celkem;Ucici koeficient;Pozadovana chyba;Epochy;Aktualni chyba;Cas";
		/// <summary>
		/// Looked up once by reflection because the methods under test are private, so a renamed
		/// method fails at run time in Call rather than at compile time.
		/// </summary>
		private static readonly Type program = Assembly.Load("FannCS").GetType("FannCS.Program");
		private readonly string previous = Directory.GetCurrentDirectory();
		private readonly string dir = Directory.CreateTempSubdirectory().FullName;

		public ProgramTests()
		{
			Directory.SetCurrentDirectory(dir);
		}

		public void Dispose()
		{
			// The previous directory is restored before the delete, so the process no longer sits
			// inside the directory being removed.
			Directory.SetCurrentDirectory(previous);
			Directory.Delete(dir, true);
		}

		private static object Call(string method, object argument)
		{
			// Finds a non-public static method by name and invokes it with the single argument; an
			// exception thrown inside the method arrives wrapped in a TargetInvocationException.
			return program.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { argument });
		}

		private static void CopyTrain(string name)
		{
			// The destination is relative, so the copy lands in the current temporary directory,
			// which is where the program reads it.
			File.Copy(Path.Combine(AppContext.BaseDirectory, "train_" + name + ".train"), "train_" + name + ".train");
		}

		// Training starts from random weights, so no test asserts that a run converged.
		[Theory]
		[InlineData("TrainNetXor", "xor", "xor", "3;2;1;1;7;0.7;0.01;;", 2U, 1U)]
		[InlineData("TrainNetLogic", "logFcn", "logFcn", "3;5;1;3;18;0.7;0.01;;", 5U, 3U)]
		[InlineData("TrainNetSinus", "sinus", "sin", "3;1;1;1;12;0.7;1E-07;;", 1U, 1U)]
		[InlineData("TrainNetIris", "iris", "iris", "3;4;1;3;27;0.7;0.01;;", 4U, 3U)]
		public void JobAppendsItsRowAndReturnsTheNetReadBackFromItsFile(string method, string name, string report, string fields, uint inputs, uint outputs)
		{
			CopyTrain(name);

			NeuralNet net = (NeuralNet)Call(method, true);

			string row = Assert.Single(File.ReadAllLines("report_" + report + ".csv"));
			// The pinned fields must match exactly, the current error is any text without a
			// semicolon, and the time is digits only; for xor, "3;2;1;1;7;0.7;0.01;;" requires an
			// empty epochs column.
			Assert.Matches("^" + Regex.Escape(fields) + "[^;]+;[0-9]+$", row);
			Assert.True(File.Exists("net_" + name + ".net"));
			// Every net has three layers, and its input and output counts must match the data set
			// given in the InlineData.
			Assert.Equal(new[] { 3U, inputs, outputs }, new[] { net.LayerCount, net.InputCount, net.OutputCount });
			// A net read back from its file has not been run, so it has no error yet.
			Assert.Equal(0f, net.MSE);
		}

		[Fact]
		public void CleanCSVResetsAnExistingReportAndCreatesAMissingOneWithItsHeader()
		{
			File.WriteAllText("report_xor.csv", "stale\n");

			Call("CleanCSV", "report_xor.csv");
			Call("CleanCSV", "report_iris.csv");

			Assert.Equal(new[] { header }, File.ReadAllLines("report_xor.csv"));
			Assert.Equal(new[] { header }, File.ReadAllLines("report_iris.csv"));
		}

		[Fact]
		public void JobWithoutItsTrainingFilePrintsTheErrorAndWritesNoRow()
		{
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				// Console output is captured so the printed error can be checked, and the job must
				// still return a net when its training file is missing.
				Assert.NotNull(Call("TrainNetXor", true));
			}
			finally
			{
				Console.SetOut(console);
			}

			Assert.Contains("train_xor.train", output.ToString());
			Assert.False(File.Exists("report_xor.csv"));
		}

		[Fact]
		public void WholeRunResetsEachReportAndAddsTenRowsAndANet()
		{
			string[] reports = { "xor", "logFcn", "sin", "iris" };
			string[] nets = { "xor", "logFcn", "sinus", "iris" };
			foreach (string name in nets)
			{
				CopyTrain(name);
			}
			foreach (string name in reports)
			{
				File.WriteAllText("report_" + name + ".csv", "stale\n");
			}

			// Standard input is redirected, so Console.ReadKey throws at the end instead of waiting.
			ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "FannCS.dll"))
			{
				WorkingDirectory = dir,
				RedirectStandardInput = true,
				RedirectStandardOutput = true
			};
			using (Process process = Process.Start(start))
			{
				// Closing stdin at once gives the child end-of-input, so its final key wait throws
				// and the process ends.
				process.StandardInput.Close();
				// All of stdout is read before WaitForExit, so the child cannot block on a full
				// output pipe.
				Assert.Contains("-- KONEC --", process.StandardOutput.ReadToEnd());
				process.WaitForExit();
			}

			foreach (string name in reports)
			{
				string[] lines = File.ReadAllLines("report_" + name + ".csv");
				Assert.Equal(header, lines[0]);
				// One header line plus ten rows gives eleven lines, which also shows that the
				// stale line was removed.
				Assert.Equal(11, lines.Length);
			}
			Assert.All(nets, name => Assert.True(File.Exists("net_" + name + ".net")));
		}
	}
}
