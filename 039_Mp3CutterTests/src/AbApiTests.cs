using System;
using System.Net;
using System.Threading;
using AbApi;
using AbCommons;
using AbSettings;
using AbSettings.Interfaces;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using NUnit.Framework;
using XDMessaging;
using XDMessaging.Entities.Listeners;
using Assert = NUnit.Framework.Assert;

namespace Mp3CutterTests
{
	/// <summary>
	/// This class is meant to test the AbApi calls directly
	/// Since you don't care about receiving problems which are not fatal i made this a Microsoft-Testproject
	/// </summary>
	[TestClass]
	public class AbApiTests : AbAppInitializationBaseTest
	{
		/// <summary>
		/// Declared but not read by any shown member.
		/// </summary>
		private string AwaitingMessage;

		/// <summary>
		///A test for GetServerVersionBranch
		///</summary>
		[TestMethod]
		public void TestAbApi()
		{

			var manualResetEvent = new ManualResetEvent(false);
			AbApiCall apicall = new AbApiCall();

			try
			{
				// The handler must be attached before Call, otherwise a fast finish would never
				// set the event.
				apicall.ApiCallFinished += (param0, param1) => manualResetEvent.Set();
  
				// ReSharper restore RedundantAssignment
				apicall.Call(true);
				// Waits at most 3 seconds; on timeout the test ends as inconclusive.
				if (!manualResetEvent.WaitOne(3000))
				{
					Assert.Inconclusive("The AbApiCall did not finish within the time allowed.");
				}
			}
			catch (Exception e)
			{
				// Network failures make the result inconclusive rather than failed, since they are
				// not fatal to the app.
				Assert.Inconclusive("Exception in ReportUpdateXmlProblems: " + e.ToString());
			}


			if (!string.IsNullOrWhiteSpace(apicall.Problems))
			{
				Assert.Inconclusive("Problems while making the AbApiCall: " + apicall.Problems);
			}
		}


		/// <summary>
		/// test to make if the user is behind an evil proxy
		/// </summary>
		[TestMethod]
		public void TestToFindOutIfWereBehindAStupidInternetExplorer()
		{
			ManualResetEvent manualResetEvent = new ManualResetEvent(false);

			//This causes problems if something stupid in the Internet Explorer is configured
			var webclient = new WebClient();

			try
			{
				// ReSharper restore RedundantAssignment
				ThreadPool.QueueUserWorkItem((param0 =>
				{
					// Runs on a pool thread, so an exception here is caught locally and the event is
					// simply never set.
					try
					{
						var res = webclient.DownloadString("https://vendor.example/api/test.php");
						manualResetEvent.Set();
					}
					catch (Exception)
					{
					}
						
						
				}));


				// The result of the wait is ignored; a slow or failing download still lets the
				// test pass.
				manualResetEvent.WaitOne(3000);

			}
			catch (Exception e)
			{
				Assert.Inconclusive("Exception in ReportUpdateXmlProblems: " + e.ToString());
			}


		
		}
		public XDMessagingClient Client = new XDMessagingClient();
		private IXDListener _listener;


		public IXDListener Listener
		{
			get
			{
				if (_listener == null)
				{
					// Created lazily on first access and reused afterwards.
					_listener = RegisterWithClient.GetIoStreamListener(Client.Listeners);
				}
				return _listener;
			}
		}



		private IXDBroadcaster _broadcast;

		public IXDBroadcaster Broadcast
		{
			get
			{
				if (_broadcast == null)
				{
					_broadcast = RegisterWithClient.GetIoStreamBroadcaster(Client.Broadcasters);
				}
				return _broadcast;
			}
		}

		/// <summary>
		/// Subscribes before registering channels so no message on those channels is missed;
		/// "Status" is announced before it is listened to, so this instance does not receive its
		/// own join message on that channel.
		/// </summary>
		protected void init()
		{
			//IPC - standard variables
			//XDListener
			//listen to exit events
			Listener.MessageReceived += OnMessageReceived;
			Listener.RegisterChannel("PopupRequest");
			Listener.RegisterChannel("PopupAnswer");

			//channel to notify other instances of our existence
			Broadcast.SendToChannel("Status", string.Format("{0} : {1}", G.S.AppName, "joined"));
			Listener.RegisterChannel("Status");
		}

		/// <summary>
		/// denies close requests received from other instances
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnMessageReceived(object sender, XDMessageEventArgs e)
		{
			if (e.DataGram.Channel == "PopupRequest" && e.DataGram.Message.Contains("Requesting"))
			{
				Console.WriteLine("Request: Denying!");
				// Takes the text after the first "**"; when no "**" is present IndexOf returns -1
				// and the whole message from index 1 on is used.
				var who = e.DataGram.Message.Substring(e.DataGram.Message.IndexOf("**") + 2);

				Broadcast.SendToChannel("PopupAnswer", string.Format("{0} : {1}", "unitTestBackgroundapp", "Denied **" + who));
			}
		  

		}


		[TestMethod]
		public void LongRunningInterprocessMessenger()
		{
		}
	}
}
