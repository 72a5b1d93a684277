/*
 * Test harness that drives ServerHandler with fixed account values: it logs every success and
 * error response and, on start, runs the two-step forgot-password flow.
 */
using System.Collections;
using UnityEngine;

public class Sandbox : MonoBehaviour {

	private const string USERPASS = "YOUR_PASSWORD";
	private const int AGE = 19;
	private const int QUESTION_ID = 2;
	private const string SECRET_ANSWER = "YOUR_SECRET_ANSWER";
	
	private ServerHandler _serverHandler;
	private string USERNAME;
	
	void Awake () {
		USERNAME = "Sample Pilot 0001";
	}
	
	void Start () {
		_serverHandler = gameObject.GetComponent<ServerHandler>();
		_serverHandler.onError += OnResult;
		_serverHandler.onSuccess += OnResult;
		ForgotPasswordStep1();
	}
	
	void Login(){
		_serverHandler.Login(USERNAME, USERPASS);
	}
	
	void Register(){
		_serverHandler.Register(USERNAME, USERPASS, AGE, QUESTION_ID, SECRET_ANSWER);
	}
	
	/// <summary>
	/// A one-off success handler is added before sending, so the reply to step 1 can start step 2.
	/// </summary>
	void ForgotPasswordStep1(){
		_serverHandler.onSuccess += OnForgotPassWordStep1Success;
		_serverHandler.ForgotPasswordStep1(USERNAME);
	}
	
	void OnForgotPassWordStep1Success(Hashtable response){
		// Removing it first keeps the success reply to step 2 from starting step 2 again.
		_serverHandler.onSuccess -= OnForgotPassWordStep1Success;
		// Formatting the value as text lets int.Parse accept it whether the JSON gave a number or
		// a string; a non-integer value throws.
		int userId = int.Parse(string.Format("{0}", response["user_id"]));
		_serverHandler.ForgotPasswordStep2(userId, USERNAME, QUESTION_ID, SECRET_ANSWER);
	}
	
	void OnResult(Hashtable resultHash){
		foreach(DictionaryEntry entry in resultHash){
			Debug.Log("result['" + entry.Key + "']: " + entry.Value);
		}
	}
}
