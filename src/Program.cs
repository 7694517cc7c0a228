/*
 * Trains four small FANN networks (XOR, a logic-function set, a sine set and an iris set) ten
 * times each and logs one semicolon-separated row per run to a CSV report. Main first resets every
 * report to its header line, then calls each training method in turn. Each method builds a 3-layer
 * net, loads a training file, trains it, times the run and appends a row. With save set, it writes
 * the net to disk and returns the copy reloaded from that file. Main disposes each returned net at
 * once, so only the saved files and the CSV rows remain.
 */
using FANNCSharp;
using FANNCSharp.Float;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace FannCS
{
	class Program
	{
		/// <summary>
		/// Upper bound on training epochs; TrainOnData stops sooner once the MSE drops below the
		/// required error.
		/// </summary>
		private const int iterations = 500000;
		/// <summary>
		/// Number of epochs between the library's progress reports printed during training.
		/// </summary>
		private const int report = 100000;

		static void Main(string[] args)
		{
			Console.WriteLine("FANN TEST C#");

			// Runs once before any training, so each report ends up with one header followed by
			// the rows from this run only.
			CleanCSV("report_xor.csv");
			CleanCSV("report_logFcn.csv");
			CleanCSV("report_sin.csv");
			CleanCSV("report_iris.csv");

			var loops = 10;
			// Each pass retrains from fresh random weights, appends another row and overwrites the
			// same .net file. The ten rows show how time and final error vary between runs.
			for (int i = 0; i < loops; i++) TrainNetXor(true).Dispose();
			for (int i = 0; i < loops; i++) TrainNetLogic(true).Dispose();
			for (int i = 0; i < loops; i++) TrainNetSinus(true).Dispose();
			for (int i = 0; i < loops; i++) TrainNetIris(true).Dispose();

			Console.WriteLine("-- KONEC --");
			// Waits for a key so the console output stays visible after the last run.
			Console.ReadKey();
		}

		/// <summary>
		/// Builds a 2-4-1 net, trains it incrementally on train_xor.train and appends a row to
		/// report_xor.csv. Returns the trained net, or the reloaded copy when save is set; the
		/// caller owns and disposes it.
		/// </summary>
		private static NeuralNet TrainNetXor(bool save)
		{
			Console.WriteLine();
			Console.WriteLine("NEURONOVA SIT XOR");

			var layers = 3U;
			// Sizes per layer: input, hidden, output. They must match the input and output counts
			// in the training file.
			uint[] neurons = { 2U, 4U, 1U };
			var hActivationFunction = ActivationFunction.SIGMOID_STEPWISE;
			var outputActivationFunction = ActivationFunction.SIGMOID_STEPWISE;
			var trainMethod = TrainingAlgorithm.TRAIN_INCREMENTAL;
			var hActSteepness = 1.0f;
			var outputActSteepness = 1.0f;

			var learningRate = 0.7f;
			var requiredError = 0.01f;

			Stopwatch sw = new Stopwatch();
			// vytvoř neuronovou síť podle zadaných parametrů
			NeuralNet net = new NeuralNet(layers, neurons);
			try {
				// inicializuj neuronovou síť
				net.LearningRate = learningRate;
				net.ActivationFunctionHidden = hActivationFunction;
				net.ActivationFunctionOutput = outputActivationFunction;
				net.TrainingAlgorithm = trainMethod;
				net.ActivationSteepnessHidden = hActSteepness;
				net.ActivationSteepnessOutput = outputActSteepness;

				// nainicializuj síť
				using TrainingData train = new TrainingData();
				// The file is read relative to the working directory; a missing or malformed file
				// ends up in the catch below.
				train.ReadTrainFromFile("train_xor.train");
				// Sets starting weights from the ranges seen in the training data, so it must
				// follow ReadTrainFromFile.
				net.InitWeights(train);

				// spusť výpočet a měření času
				sw.Start();
				// The stopwatch brackets only this call, so the logged time excludes file loading
				// and weight setup.
				net.TrainOnData(train, iterations, report, requiredError);
				sw.Stop();
				Console.WriteLine("Cas uceni: {0} milisekund", sw.ElapsedMilliseconds);

				// zaznamenej výsledky do souboru
				StringBuilder builder = new StringBuilder();
				// The inner Concat already ends with a separator and the outer one adds another,
				// so the Epochy column stays empty. Hidden layers are LayerCount - 2 (1 here).
				// TotalNeurons also counts one bias neuron per non-output layer; for 2-4-1 it
				// reports 9, and subtracting LayerCount - 1 gives 7. Floats use the current
				// culture's decimal separator.
				string values = string.Concat(string.Concat(net.LayerCount, ";", net.InputCount, ";", net.LayerCount - 2, ";", net.OutputCount, ";", net.TotalNeurons - (net.LayerCount - 1), ";", net.LearningRate, ";", requiredError, ";"), ";", net.MSE, ";", sw.ElapsedMilliseconds);
				builder.AppendLine(values);
				File.AppendAllText("report_xor.csv", builder.ToString());

				// After this block the returned object is the one read back from the file, not the
				// one that was trained in memory.
				if (save)
				{
					net.Save("net_xor.net");
					net.Dispose();
					net = new NeuralNet("net_xor.net");
				}

				return net;
			}
			catch (Exception ex)
			{
				// Write adds no line break, and the net is returned in whatever state training
				// reached, so Main still disposes it.
				Console.Write(ex.Message);
				return net;
			}
		}
		/// <summary>
		/// Same flow as the XOR method, with a 5-10-3 net on train_logFcn.train, logging to
		/// report_logFcn.csv and saving to net_logFcn.net.
		/// </summary>
		private static NeuralNet TrainNetLogic(bool save)
		{
			Console.WriteLine();
			Console.WriteLine("NEURONOVA SIT LOG-FCN");

			var layers = 3U;
			uint[] neurons = { 5U, 10U, 3U};
			var hActivationFunction = ActivationFunction.SIGMOID_STEPWISE;
			var outputActivationFunction = ActivationFunction.SIGMOID_STEPWISE;
			var trainMethod = TrainingAlgorithm.TRAIN_INCREMENTAL;
			var hActSteepness = 1.0f;
			var outputActSteepness = 1.0f;

			var learningRate = 0.7f;
			var requiredError = 0.01f;

			Stopwatch sw = new Stopwatch();
			// vytvoř neuronovou síť podle zadaných parametrů
			NeuralNet net = new NeuralNet(layers, neurons);
			try
			{
				// inicializuj neuronovou síť
				net.LearningRate = learningRate;
				net.ActivationFunctionHidden = hActivationFunction;
				net.ActivationFunctionOutput = outputActivationFunction;
				net.TrainingAlgorithm = trainMethod;
				net.ActivationSteepnessHidden = hActSteepness;
				net.ActivationSteepnessOutput = outputActSteepness;

				// nainicializuj síť
				using TrainingData train = new TrainingData();
				train.ReadTrainFromFile("train_logFcn.train");
				net.InitWeights(train);

				// spusť výpočet a měření času
				sw.Start();
				net.TrainOnData(train, iterations, report, requiredError);
				sw.Stop();
				Console.WriteLine("Cas uceni: {0} milisekund", sw.ElapsedMilliseconds);

				// zaznamenej výsledky do souboru
				StringBuilder builder = new StringBuilder();
				string values = string.Concat(string.Concat(net.LayerCount, ";", net.InputCount, ";", net.LayerCount - 2, ";", net.OutputCount, ";", net.TotalNeurons - (net.LayerCount - 1), ";", net.LearningRate, ";", requiredError, ";"), ";", net.MSE, ";", sw.ElapsedMilliseconds);
				builder.AppendLine(values);
				File.AppendAllText("report_logFcn.csv", builder.ToString());

				if (save)
				{
					net.Save("net_logFcn.net");
					net.Dispose();
					net = new NeuralNet("net_logFcn.net");
				}

				return net;
			}
			catch (Exception ex)
			{
				Console.Write(ex.Message);
				return net;
			}
		}
		/// <summary>
		/// Same flow with a 1-10-1 net: a cosine hidden layer, a piecewise-linear output and RPROP
		/// training.
		/// </summary>
		private static NeuralNet TrainNetSinus(bool save)
		{
			Console.WriteLine();
			Console.WriteLine("NEURONOVA SIT SINUS");

			var layers = 3U;
			uint[] neurons = { 1U, 10U, 1U };
			// No steepness is set here, so both layers keep the library's default steepness.
			var hActivationFunction = ActivationFunction.COS_SYMMETRIC;
			var outputActivationFunction = ActivationFunction.LINEAR_PIECE_SYMMETRIC;
			var trainMethod = TrainingAlgorithm.TRAIN_RPROP;

			var learningRate = 0.7f;
			// Far tighter than the 0.01 used by the other sets, so this run is more likely to use
			// all 500000 epochs.
			var requiredError = 0.0000001f;

			Stopwatch sw = new Stopwatch();
			// vytvoř neuronovou síť podle zadaných parametrů
			NeuralNet net = new NeuralNet(layers, neurons);
			try
			{
				// inicializuj neuronovou síť
				net.LearningRate = learningRate;
				net.ActivationFunctionHidden = hActivationFunction;
				net.ActivationFunctionOutput = outputActivationFunction;
				net.TrainingAlgorithm = trainMethod;

				// nainicializuj síť
				using TrainingData train = new TrainingData();
				train.ReadTrainFromFile("train_sinus.train");
				net.InitWeights(train);

				// spusť výpočet a měření času
				sw.Start();
				net.TrainOnData(train, iterations, report, requiredError);
				sw.Stop();
				Console.WriteLine("Cas uceni: {0} milisekund", sw.ElapsedMilliseconds);

				// zaznamenej výsledky do souboru
				StringBuilder builder = new StringBuilder();
				string values = string.Concat(string.Concat(net.LayerCount, ";", net.InputCount, ";", net.LayerCount - 2, ";", net.OutputCount, ";", net.TotalNeurons - (net.LayerCount - 1), ";", net.LearningRate, ";", requiredError, ";"), ";", net.MSE, ";", sw.ElapsedMilliseconds);
				builder.AppendLine(values);
				File.AppendAllText("report_sin.csv", builder.ToString());

				if (save)
				{
					net.Save("net_sinus.net");
					net.Dispose();
					net = new NeuralNet("net_sinus.net");
				}

				return net;
			}
			catch (Exception ex)
			{
				Console.Write(ex.Message);
				return net;
			}
		}
		/// <summary>
		/// Same flow with a 4-20-3 net trained by Quickprop on train_iris.train, logging to
		/// report_iris.csv.
		/// </summary>
		private static NeuralNet TrainNetIris(bool save)
		{
			Console.WriteLine();
			Console.WriteLine("NEURONOVA SIT IRIS");

			var layers = 3U;
			uint[] neurons = { 4U, 20U, 3U };
			var hActivationFunction = ActivationFunction.SIGMOID_STEPWISE;
			var outputActivationFunction = ActivationFunction.SIGMOID_STEPWISE;
			var trainMethod = TrainingAlgorithm.TRAIN_QUICKPROP;
			var hActSteepness = 1.0f;
			var outputActSteepness = 1.0f;

			var learningRate = 0.7f;
			var requiredError = 0.01f;

			Stopwatch sw = new Stopwatch();
			// vytvoř neuronovou síť podle zadaných parametrů
			NeuralNet net = new NeuralNet(layers, neurons);
			try
			{
				// inicializuj neuronovou síť
				net.LearningRate = learningRate;
				net.ActivationFunctionHidden = hActivationFunction;
				net.ActivationFunctionOutput = outputActivationFunction;
				net.TrainingAlgorithm = trainMethod;
				net.ActivationSteepnessHidden = hActSteepness;
				net.ActivationSteepnessOutput = outputActSteepness;

				// nainicializuj síť
				using TrainingData train = new TrainingData();
				train.ReadTrainFromFile("train_iris.train");
				net.InitWeights(train);

				// spusť výpočet a měření času
				sw.Start();
				net.TrainOnData(train, iterations, report, requiredError);
				sw.Stop();
				Console.WriteLine("Cas uceni: {0} milisekund", sw.ElapsedMilliseconds);

				// zaznamenej výsledky do souboru
				StringBuilder builder = new StringBuilder();
				string values = string.Concat(string.Concat(net.LayerCount, ";", net.InputCount, ";", net.LayerCount - 2, ";", net.OutputCount, ";", net.TotalNeurons - (net.LayerCount - 1), ";", net.LearningRate, ";", requiredError, ";"), ";", net.MSE, ";", sw.ElapsedMilliseconds);
				builder.AppendLine(values);
				File.AppendAllText("report_iris.csv", builder.ToString());

				if (save)
				{
					net.Save("net_iris.net");
					net.Dispose();
					net = new NeuralNet("net_iris.net");
				}

				return net;
			}
			catch (Exception ex)
			{
				Console.Write(ex.Message);
				return net;
			}
		}
		private static void CleanCSV(string path)
		{
			// An existing report is reset and a missing one is created, so every report starts
			// with the header.
			if (File.Exists(path))
			{
				File.WriteAllText(path, string.Empty);
			}
			StringBuilder header = new StringBuilder();
			// Ten columns, matching the ten fields in each row written by the training methods.
			var head = "Vrstvy;Vstupy;Skryte vrstvy;Vystupy;Neuronu celkem;Ucici koeficient;Pozadovana chyba;Epochy;Aktualni chyba;Cas";
			header.AppendLine(head);
			File.AppendAllText(path, header.ToString());
		}
	}
}
