/*
 * Sends analytics page views and interactions from Unity to a Java helper class through raw JNI
 * calls. initialize looks up the Java class and its static method IDs once, and later track calls
 * use those cached pointers, so initialize must run first. Each track call adds the weekday and
 * the time rounded to half an hour, joins its fields as key~|~value pairs separated by `|`, and
 * passes the string to a static Java method. _debugValues records the lookup results for
 * inspection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TrackingUtil : MonoBehaviour
{
	private static string brand = "Transformers Construct-Bots";
	public static string usertype = "new";
	/// <summary>
	/// Set by initialize and sent with every page view.
	/// </summary>
	public static string locale;
	public static bool loggedIn;
	
	public static void initialize(string inLocale, bool inLoggedIn)
	{
		// A fresh table on every call; only the first call fills in "unknown" and the lookups, so
		// after a successful initialize, a later call leaves it empty.
		_debugValues = new Hashtable();
		if (!_initialized)
		{
			_debugValues["TrackingHelper"] = "unknown";
			_debugValues["ADMS"] = "unknown";
		}
		
		initPlugin();
		locale = inLocale;
		loggedIn = inLoggedIn;
	}
	
	public static void initMeasurement(string serverURL, string transactionID)
	{
		initMeasurementImpl(serverURL, transactionID);
	}
	
	public static void trackPage(string section, string page, string info)
	{		
		string action = "pageview";
		string day = getDay();
		string time = getTime();
		trackPageImpl(section, page, info, action, day, time);
	}
	
	public static void trackInteraction(string linkid, string section, string info1, string info2)
	{
		string action = "interaction";
		string day = getDay();
		string time = getTime();
		trackInteractionImpl(action, linkid, section, info1, info2, day, time);
	}
	
	static string getDay()
	{
		// Full weekday name in the current culture, e.g. "Monday".
		return System.DateTime.Now.ToString("dddd");
	}
	
	static string getTime()
	{
		// 12-hour clock with AM/PM designator; at 14:50 the fraction is 20/30 ≈ 0.67, so it rounds
		// up to 15:00 and gives "03:00 PM".
		return RoundToNearestInterval(System.DateTime.Now, TimeSpan.FromMinutes(30)).ToString("hh:mm tt");
	}
	
	/// <summary>
	/// Rounds half up to a multiple of interval measured from DateTime's tick origin. With 30 minutes,
	/// 10:14 gives 10:00 and 10:15 gives 10:30.
	/// </summary>
	static DateTime RoundToNearestInterval(DateTime dt, TimeSpan interval)
	{
	    Int32 roundUp = 0;
	    double fraction = (double)(dt.Ticks % interval.Ticks) / interval.Ticks;
	    if (fraction >= 0.5)	roundUp = 1;
	    // Integer division drops the part past the last interval boundary before roundUp adds one
	    // interval back.
	    return new DateTime((dt.Ticks / interval.Ticks + roundUp) * interval.Ticks);
	}
	
	static void initPlugin()
	{
		if (!_initialized)
		{
			// A return of 0 means the thread is attached to the Java VM; the JNI lookups below
			// need that.
			if (AndroidJNI.AttachCurrentThread() == 0)
			{				
				try
				{
					
					// get our plugin class
					_javaClass = AndroidJNI.FindClass("com.lannovia.constructbots.TrackingHelper");
					_debugValues["TrackingHelper"] = _javaClass;
					
					// ADMS class
					IntPtr admsclass = AndroidJNI.FindClass("com.adobe.adms.measurement.ADMS_Measurement");
					_debugValues["ADMS"] = admsclass;
					
					// get the static method IDs
					_initMeasurementPtr = AndroidJNI.GetStaticMethodID(	_javaClass, 
					                                                   "__initMeasurement", 
					                                                   	"(Ljava/lang/String;Ljava/lang/String;)V");
					_debugValues["InitMeasurementPtr"] = _initMeasurementPtr.ToString();
					
					_trackWithContextDataPtr = AndroidJNI.GetStaticMethodID(_javaClass, 
					                                                        "__trackWithContextData", 
					                                                        	"(Ljava/lang/String;)V");
					_debugValues["TrackWithContextDataPtr"] = _trackWithContextDataPtr.ToString();
					
					_trackLinkURLPtr = AndroidJNI.GetStaticMethodID(_javaClass, "__trackLinkURL", "(Ljava/lang/String;Ljava/lang/String;)V");
					_debugValues["TrackLinkURLPtr"] = _trackLinkURLPtr.ToString();
					
               		// Set only after every lookup succeeds; an exception leaves it false, so the
               		// next initialize tries again.
               		_initialized = true;	
				}
				catch (Exception e)
				{
					Debug.Log("TRACKING ERROR: " + e.Message + "\n" + e.Data);
					// Prints the pending Java exception, if any, to the log.
					AndroidJNI.ExceptionDescribe();
				}
			}
			else
			{
				Debug.Log("TRACKING ERROR: Could not attach the tracking plugin to the current thread.");
			}
		}
	}
	
	static void initMeasurementImpl(string serverURL, string transactionID)
	{
		object[] args = new object[2];
		// Arguments are wrapped as java.lang.String objects so CreateJNIArgArray can pass them as
		// JNI object references.
		args[0] = new AndroidJavaObject("java.lang.String", new object[] { serverURL }); 
		args[1] = new AndroidJavaObject("java.lang.String", new object[] { transactionID });

		AndroidJNI.CallStaticVoidMethod( _javaClass, _initMeasurementPtr, AndroidJNIHelper.CreateJNIArgArray(args) );
	}
	
	static void trackPageImpl(string section, string page, string info, string action, string day, string time)
	{
		Dictionary<string, string> data = new Dictionary<string,string>();
		// fill it with standard values we need to include
		data["action"] = action;
		data["day"] = day;
		data["time"] = time;
		data["locale"] = locale;
		data["section"] = section;
		data["page"] = page;
		data["info"] = info;
		data["loggedin"] = loggedIn ? "true" : "false";
		// Always sent empty, whatever the usertype field holds.
		data["usertype"] = string.Empty;

		string s = string.Empty;
		bool first = true;
		// Yields one string such as "page~|~home`|`info~|~x"; a null value concatenates as empty,
		// giving "info~|~".
		foreach (KeyValuePair<string, string> pair in data)
		{
			if (!first)
				s += "`|`";
			else
				first = false;
			s += pair.Key + "~|~" + pair.Value;
		}
		
		object[] args = new object[1];
		args[0] = new AndroidJavaObject("java.lang.String", new object[] { s }); 
		AndroidJNI.CallStaticVoidMethod( _javaClass, _trackWithContextDataPtr, AndroidJNIHelper.CreateJNIArgArray(args) );
	}
	
	static void trackInteractionImpl(string action, string linkid, string section, string info1, string info2, string day, string time)
	{
		Dictionary<string, string> data = new Dictionary<string,string>();
		// fill it with standard values we need to include
		data["action"] = action;
		data["day"] = day;
		data["time"] = time;
		data["linkid"] = linkid;
		data["section"] = section;
		data["info1"] = info1;
		data["info2"] = info2;

		string s = string.Empty;
		// This local hides the static locale field, so the second argument to the Java method is
		// an empty string.
		string locale = string.Empty;
		bool first = true;
		foreach (KeyValuePair<string, string> pair in data)
		{
			if (!first)
				s += "`|`";
			else
				first = false;
			s += pair.Key + "~|~" + pair.Value;
		}
		
		object[] args = new object[2];
		args[0] = new AndroidJavaObject("java.lang.String", new object[] { s }); 
		args[1] = new AndroidJavaObject("java.lang.String", new object[] { locale });
		AndroidJNI.CallStaticVoidMethod( _javaClass, _trackLinkURLPtr, AndroidJNIHelper.CreateJNIArgArray(args) );
	}
	
	/// <summary>
	/// Guards initPlugin so lookups run once; the JNI pointers below stay zero until it becomes
	/// true.
	/// </summary>
	static bool _initialized = false;
	public static Hashtable _debugValues;

    // JNI vars
	static IntPtr _javaClass;
	static IntPtr _initMeasurementPtr;
	static IntPtr _trackWithContextDataPtr;
	static IntPtr _trackLinkURLPtr;
}
