/// <summary>
/// A code scanner that ScanWrapper drives; EasyCodeScannerPlugin is the one in use.
/// </summary>
public interface IScanPlugin
{
    string LastValue { get; }
    void StartPlugin(int millisecondsBetweenScans, int requestedCameraWidth, int requestedCameraHeight);
    void StopPlugin();
    void ResumeScan();
    void PauseScan();
}
