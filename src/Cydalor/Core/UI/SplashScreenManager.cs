using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cydalor.Core.UI
{
    public class SplashScreenManager : SingletonBehaviour<SplashScreenManager>
    {
        public List<GameObject> splashScreens = new List<GameObject>();

        /// <summary>
        /// Seconds each splash screen stays shown.
        /// </summary>
        public float splashScreenTime = 2f;

        /// <summary>
        /// Shows the splash screens one after another; ends at once when there are none.
        /// </summary>
        public IEnumerator RunSplashScreens()
        {
            foreach (GameObject splashScreen in splashScreens)
            {
                if (splashScreen == null)
                {
                    continue;
                }

                splashScreen.SetActive(true);
                yield return new WaitForSeconds(splashScreenTime);
                splashScreen.SetActive(false);
            }
        }

        public void StopAll()
        {
            foreach (GameObject splashScreen in splashScreens)
            {
                if (splashScreen != null)
                {
                    splashScreen.SetActive(false);
                }
            }
        }
    }
}
