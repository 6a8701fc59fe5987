/*
 * Keeps the game's track list in static fields. It fills the list either from an XML file or by
 * converting a list of FlatRedBall splines into CustomTrack objects, and adds new tracks by
 * copying an existing one.
 */
using System.Collections.Generic;
using FlatRedBall;
using FlatRedBall.Math.Splines;

namespace LORDELIO
{
    public class TrackSet
    {

        private static List<Spline> splineList = null;
        public static List<CustomTrack> customList = null;
        public static float DefaultRadius = 5;
        public static float DefaultChangeRatio = 1;

        public TrackSet() { }

        public static void Initialize(string filename, bool reload)
        {

            // The file is read only when no list is loaded yet or reload is true.
            if (customList == null || reload)
            {
                using System.IO.StreamReader stream = new System.IO.StreamReader(filename);
                customList = (List<CustomTrack>)XmlFunctions.XmlDeserialize(typeof(List<CustomTrack>), stream);
            }
        }

        public static void InitializeFromSplineList(string filename)
        {
            // After a first load splineList is non-null, so later calls keep the existing
            // customList.
            if (splineList == null)
            {
                customList = new List<CustomTrack>();
                splineList = FlatRedBallServices.Load<List<Spline>>(filename);
                foreach (Spline spline in splineList)
                {
                    spline.CalculateAccelerations();
                }
                ConvertSplinesToCustomTrack();
                SaveTrackList();
                
            }
        }

        public static void ConvertSplinesToCustomTrack()
        {
            foreach (Spline spline in splineList)
            {
                customList.Add(new CustomTrack(spline, true));
            }

        }


        public static void SaveTrackList()
        {
        }

        /// <summary>
        /// This copies the track at index 1, so at least two tracks must exist. The copy is named
        /// from the new count, for example "track3" when the list grows to three, and its index is
        /// returned.
        /// </summary>
        public static int AddNewTrack()
        {
            customList.Add(new CustomTrack(customList[1]));
            customList[customList.Count - 1].Name = "track" + customList.Count.ToString();
            return customList.Count - 1;
        }
    }
}
