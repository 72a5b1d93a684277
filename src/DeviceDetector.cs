/*
 * Static entry points for a device check and an alert popup; here every device counts as supported
 * and the popup does nothing.
 */
using UnityEngine;

public class DeviceDetector
{	
	public static bool IsSupportedDevice() 
	{
		return isSupportedDeviceImpl();
	}
	
	public static void DisplayAlertPopup(string title_key, string message_key, string okLabel_key) 
	{
		displayAlertPopupImpl(title_key, message_key, okLabel_key);
	}
	
	private static bool isSupportedDeviceImpl()
	{
		return true;
	}
	
	private static void displayAlertPopupImpl(string title, string message, string okLabel)
  {
			
  }
}
