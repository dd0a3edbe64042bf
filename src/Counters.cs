/*
 * Every Delay seconds, shows the frame rate from the last frame's unscaled time and the Mirror
 * round-trip time in milliseconds, capping the ping display at 999.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using UnityEngine.UI;

public class Counters : MonoBehaviour
{
    public int Delay = 1;
    public Text FpsCounter;
    public Text PingCounter;

    void Start()
    {
     StartCoroutine(StartCounting());   
    }
    
    IEnumerator StartCounting()
    {
        // A 0.016 s frame gives 62 after the cast truncates 62.5.
        int fpsCaptured = (int)(1f / Time.unscaledDeltaTime);
        FpsCounter.text = "FPS: " + fpsCaptured;

        double rtt = System.Math.Round((NetworkTime.rtt) * 1000);

        if ( rtt < 999)
        {
            PingCounter.text = "Ping: " + rtt + "ms" ;
        } else
        {
            PingCounter.text = "RTT: 999ms";
        }
        yield return new WaitForSeconds(Delay);
        // Chains a fresh coroutine after each wait rather than looping.
        StartCoroutine(StartCounting());
    }
}
