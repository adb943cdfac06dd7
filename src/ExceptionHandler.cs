/*
 * Listens to Unity's log stream between Awake and OnDestroy. For errors and exceptions only, it
 * reports to AnalyticsManager and appends a timestamped entry to exceptions.txt under the
 * persistent data path.
 */
using UnityEngine;
using System.IO;
using System;

public class ExceptionHandler : MonoBehaviour
{
	void Awake() {
		Application.logMessageReceived += HandleException;
	}

	void OnDestroy() {
		Application.logMessageReceived -= HandleException;
	}

	void HandleException(string condition, string stackTrace, LogType type) {
		if(type == LogType.Exception || type == LogType.Error) {
			AManager<AnalyticsManager>.Instance.LogException(condition, stackTrace, type);

			WriteToExceptionsLogFile(condition, stackTrace);
		}
	}

	void WriteToExceptionsLogFile(string condition, string stackTrace) {
		string bugReport = string.Format("{0}: {1}\n{2}\n", DateTime.Now.ToString("dd/MM HH:mm:ss"), condition, stackTrace);

		File.AppendAllText(Application.persistentDataPath + "/exceptions.txt", bugReport);
	}
}
