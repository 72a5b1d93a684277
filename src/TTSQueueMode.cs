/// <summary>
/// Selects whether queued speech replaces pending speech or is appended.
/// </summary>
public enum TTSQueueMode {
	Flush = 0,
	Add = 1,
}
