// Stand-in for the crash-report service that unexpected errors are sent to. That service is outside
// code that can't be had and is not rebuilt: a report goes to the diagnostics trace, nothing is sent.
using System;
using System.Diagnostics;

namespace DevExpress.CodeRush.Common.Logify
{
	public static class LogifyService
	{
		static bool _Started;
		static bool? _CanSendData;

		public static void Start()
		{
			_Started = true;
		}
		public static void Send(Exception exception, params Tuple<string, string>[] data)
		{
			if (!_Started || exception == null)
				return;
			Trace.WriteLine("Error report: " + exception.GetType().FullName + ": " + exception.Message, "Logify");
			foreach (Tuple<string, string> item in data)
				Trace.WriteLine(item.Item1 + " = " + item.Item2, "Logify");
		}
		/// <summary>
		/// Whether the user has answered if reports may be sent.
		/// </summary>
		public static bool ContainsSendData()
		{
			return _CanSendData.HasValue;
		}
		public static void WriteCanSendData(bool canSend)
		{
			_CanSendData = canSend;
		}
		public static void Send(Exception exception, string key, string value)
		{
			Send(exception, Tuple.Create(key, value));
		}
	}
}
