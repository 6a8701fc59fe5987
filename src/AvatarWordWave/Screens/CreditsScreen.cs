/*
 * Shows a looping credits sequence: Initialize loads the scene, finds its Header and Text objects
 * and styles them, then each Activity frame fades the current header and detail pair in and out.
 * Once the header has faded, Activity moves to the next pair. Pressing Enter or Back on any
 * controller ends the screen, and the static isUp flag is true from Initialize until then.
 */
using System;
using System.Collections.Generic;

using FlatRedBall;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using LORDELIO;

namespace AvatarWordWave.Screens
{
	internal class CreditsScreen : Screen
	{
		/// <summary>
		/// Set true in Initialize and false in ActivityIsOver, so it is true only from loading
		/// until Enter or Back ends the screen.
		/// </summary>
		public static bool isUp = false;
		
		private FlatRedBall.Graphics.Text Header;
		private FlatRedBall.Graphics.Text Detail;
		List<string> headers;
		List<string> details;
		int currentCredit;

		private Vector3 mOldCameraPosition;
        private Vector3 mOldCameraVelocity;
        private Vector3 mOldCameraRotation;
        private Vector3 mOldCameraAcceleration;
        private Vector3 mOldCameraRotVel;
        private Vector3 mOldCameraRelativePos;
        private Vector3 mOldCameraRelativeAccel;
        private Vector3 mOldCameraRelativeVel;
        private Vector3 mOldCameraRelativeRot;
        private Vector3 mOldCameraRelativeRotVel;
        private float mFieldOfView;
        private bool mOrthogonal;

		public static string NextScreen;
		public double StartTime;
		
		public CreditsScreen()
			: base("CreditsScreen")
		{
			// Parallel with details: entry i of each list is shown together, so both lists need
			// the same count (seven here), and Activity wraps on headers.Count.
			headers = new List<string> { "Avatars Skate", "Game Design", "Programming", "Graphics", "Sound", "Level Design", "Special Thanks" }; 
			details = new List<string> { "Old Spice Championship", "Jordan Blake", "Jordan Blake", "Old Spice Dream Build Play\nJordan Blake\nCasey Miller", "Jordan Blake","Jordan Blake\nCasey Miller","Sample Studio - portions Avatar code\nRobin Hale - portions Track code"};
			
		}
		
		public override void Initialize(bool addToManagers)
		{
			
			LoadScene("Content\\CreditsScreen", this.mLayer);
			
         	isUp = true;

         	Header = mTexts.FindByName("Header");
         	Detail = mTexts.FindByName("Text");

         	
         	
		
			// Each credit starts nearly transparent at 0.15 with a rising rate of 3; Activity then
			// lowers this rate every frame.
			Header.Visible = true;
			Header.DisplayText = headers[0];
			Header.Alpha = .15f;
			Header.AlphaRate = 3f;
			Header.Red = 0;
			Header.Green = 1;
			Header.Blue = 0;
			
			Detail.Visible = true;
			Detail.DisplayText = details[0];
			Detail.Alpha = .15f;
			Detail.AlphaRate = 3f;
        	// Set to 30 before the Arial font is applied, so the later multiply by 1.5 leaves it
        	// at 45.
        	Detail.NewLineDistance = 30;
         	Detail.Font = MyFonts.FindByName("Arial");
         	Detail.Scale *= 1.5f;
         	Detail.Spacing *= 1.5f;
         	Detail.NewLineDistance *= 1.5f;
			Detail.VerticalAlignment = FlatRedBall.Graphics.VerticalAlignment.Top;
         
         	Header.Font = MyFonts.FindByName("Digital");
         	Header.Scale *= 2.5f;
         	Header.Spacing *= 2.5f;
         	
         
         	
         	GC.Collect();
			GC.WaitForPendingFinalizers();

		}

		void UpdateStates()
        {
            // Returning here stops Enter and Back, pressed in the same frame, from finishing the
            // screen twice.
            if (ControllerInput.IsEquivalentPressed(Keys.Enter, Controller.Any))
            {
                ActivityIsOver();
                return;
            }

            if(ControllerInput.IsEquivalentPressed(Keys.Back, Controller.Any))
            {
            	ActivityIsOver();	
            }
        }
		
		private void ActivityIsOver()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
			
			IsActivityFinished = true;
         	isUp = false;
		}
		
		public override void Activity(bool firstTimeCalled)
		{
			base.Activity(firstTimeCalled);
			
			UpdateStates();

        	// AlphaRate drops by one per second: from 3 it reaches zero after 3 seconds while the
        	// text brightens, then hits the -0.25 floor at 3.25 seconds, and the text fades slowly
        	// from then on.
        	Header.AlphaRate -= TimeManager.SecondDifference;
            if (Header.AlphaRate < -.25)
            {
                Header.AlphaRate = -.25f;    
            }
            // Detail copies the header's rate so both texts fade together.
            Detail.AlphaRate = Header.AlphaRate;
        
            // Only the header's alpha decides when to advance; with seven credits, index 6 wraps
            // to 0 and the sequence loops until the player leaves.
            if (Header.Alpha <= .1f)
            {
                currentCredit++;
        
                if (currentCredit == headers.Count)
                {
        
                    currentCredit = 0;
                }
                Header.Alpha = .15f;
                Header.AlphaRate = 3f;
                Header.DisplayText = headers[currentCredit];
                Detail.Alpha = .15f;
                Detail.AlphaRate = 3f;
                Detail.DisplayText = details[currentCredit];
            }
		}
		

		
		public override void Destroy()
		{
			
			base.Destroy();
			
		}

	}
}
