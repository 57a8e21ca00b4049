/*
 * Declares a contract for storing and reading back the login status, an awaiting-activation flag
 * and a session key.
 */
using System;
using System.Net.Http;

using Xamarin.Forms;
using Acr.UserDialogs;
using Newtonsoft.Json;


namespace PelmeZo
{
	public interface IDataSave 
	{
		void SetLoginStatus(int isLogged);
		int GetLoginStatus ();
		void SetWaitingForRegistartionCode(int isWaitingForActivation);
		int GetWaitingForRegistartionCode();
		void SetSessionKey(String key);
		String GetSessionKey();
	}
	
}
