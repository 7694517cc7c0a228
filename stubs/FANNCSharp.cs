// Stand-in for the FANNCSharp binding, which no registry here serves: it holds only the members
// that Program.cs calls and hands each call on to the real FANN C library, libfloatfann.so.2 from
// Debian's libfann2. It computes nothing itself.
using System;
using System.Runtime.InteropServices;

namespace FANNCSharp
{
	// Values of fann_activationfunc_enum and fann_train_enum in fann_data.h.
	public enum ActivationFunction
	{
		/// <summary>
		/// Only three of FANN's activation functions are declared here, while the real enum names
		/// all of them; the explicit values keep these three equal to the C numbering, so they pass
		/// through P/Invoke unchanged.
		/// </summary>
		SIGMOID_STEPWISE = 4,
		LINEAR_PIECE_SYMMETRIC = 13,
		COS_SYMMETRIC = 15
	}

	/// <summary>
	/// This stub lacks TRAIN_BATCH (value 1), which the real enum has, so only incremental, RPROP
	/// and quickprop training can be chosen.
	/// </summary>
	public enum TrainingAlgorithm
	{
		TRAIN_INCREMENTAL = 0,
		TRAIN_RPROP = 2,
		TRAIN_QUICKPROP = 3
	}

	static class Fann
	{
		private const string Lib = "libfloatfann.so.2";

		[DllImport(Lib)] public static extern IntPtr fann_create_standard_array(uint num_layers, uint[] layers);
		[DllImport(Lib)] public static extern IntPtr fann_create_from_file(string configuration_file);
		[DllImport(Lib)] public static extern int fann_save(IntPtr ann, string configuration_file);
		[DllImport(Lib)] public static extern void fann_destroy(IntPtr ann);
		[DllImport(Lib)] public static extern float fann_get_learning_rate(IntPtr ann);
		[DllImport(Lib)] public static extern void fann_set_learning_rate(IntPtr ann, float learning_rate);
		[DllImport(Lib)] public static extern void fann_set_activation_function_hidden(IntPtr ann, ActivationFunction activation_function);
		[DllImport(Lib)] public static extern void fann_set_activation_function_output(IntPtr ann, ActivationFunction activation_function);
		[DllImport(Lib)] public static extern void fann_set_activation_steepness_hidden(IntPtr ann, float steepness);
		[DllImport(Lib)] public static extern void fann_set_activation_steepness_output(IntPtr ann, float steepness);
		[DllImport(Lib)] public static extern void fann_set_training_algorithm(IntPtr ann, TrainingAlgorithm training_algorithm);
		[DllImport(Lib)] public static extern void fann_init_weights(IntPtr ann, IntPtr train_data);
		[DllImport(Lib)] public static extern void fann_train_on_data(IntPtr ann, IntPtr data, uint max_epochs, uint epochs_between_reports, float desired_error);
		[DllImport(Lib)] public static extern uint fann_get_num_layers(IntPtr ann);
		[DllImport(Lib)] public static extern uint fann_get_num_input(IntPtr ann);
		[DllImport(Lib)] public static extern uint fann_get_num_output(IntPtr ann);
		[DllImport(Lib)] public static extern uint fann_get_total_neurons(IntPtr ann);
		[DllImport(Lib)] public static extern float fann_get_MSE(IntPtr ann);
		[DllImport(Lib)] public static extern IntPtr fann_read_train_from_file(string filename);
		[DllImport(Lib)] public static extern void fann_destroy_train(IntPtr train_data);
	}
}

namespace FANNCSharp.Float
{
	public class TrainingData : IDisposable
	{
		internal IntPtr data;

		public void ReadTrainFromFile(string filename)
		{
			data = Fann.fann_read_train_from_file(filename);
			// FANN answers NULL for a file it cannot read, and training on NULL crashes the process.
			if (data == IntPtr.Zero)
			{
				throw new Exception("Cannot read training data from " + filename);
			}
		}

		public void Dispose()
		{
			Fann.fann_destroy_train(data);
		}
	}

	public class NeuralNet : IDisposable
	{
		private IntPtr net;

		public NeuralNet(uint numLayers, uint[] layers)
		{
			net = Fann.fann_create_standard_array(numLayers, layers);
		}

		public NeuralNet(string configurationFile)
		{
			net = Fann.fann_create_from_file(configurationFile);
		}

		public float LearningRate
		{
			get { return Fann.fann_get_learning_rate(net); }
			set { Fann.fann_set_learning_rate(net, value); }
		}

		public ActivationFunction ActivationFunctionHidden { set { Fann.fann_set_activation_function_hidden(net, value); } }
		public ActivationFunction ActivationFunctionOutput { set { Fann.fann_set_activation_function_output(net, value); } }
		public float ActivationSteepnessHidden { set { Fann.fann_set_activation_steepness_hidden(net, value); } }
		public float ActivationSteepnessOutput { set { Fann.fann_set_activation_steepness_output(net, value); } }
		public TrainingAlgorithm TrainingAlgorithm { set { Fann.fann_set_training_algorithm(net, value); } }
		public uint LayerCount { get { return Fann.fann_get_num_layers(net); } }
		public uint InputCount { get { return Fann.fann_get_num_input(net); } }
		public uint OutputCount { get { return Fann.fann_get_num_output(net); } }
		public uint TotalNeurons { get { return Fann.fann_get_total_neurons(net); } }
		public float MSE { get { return Fann.fann_get_MSE(net); } }

		public void InitWeights(TrainingData data)
		{
			Fann.fann_init_weights(net, data.data);
		}

		public void TrainOnData(TrainingData data, uint maxEpochs, uint epochsBetweenReports, float desiredError)
		{
			Fann.fann_train_on_data(net, data.data, maxEpochs, epochsBetweenReports, desiredError);
		}

		public void Save(string file)
		{
			Fann.fann_save(net, file);
		}

		public void Dispose()
		{
			Fann.fann_destroy(net);
		}
	}
}
