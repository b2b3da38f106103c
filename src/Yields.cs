/*
 * Cached yield instructions shared by the coroutines, so that a wait doesn't allocate each time.
 * A WaitForSeconds only holds its duration, so one instance can be yielded any number of times.
 * WaitForThreeThirdSec is 0.75 s: it sits between the half-second and the full-second waits, which
 * already has its own name.
 */
using UnityEngine;

public static class Yields
{
    public static readonly WaitForSeconds WaitFor0_1Sec = new WaitForSeconds(0.1f);
    public static readonly WaitForSeconds WaitFor0_2Sec = new WaitForSeconds(0.2f);
    public static readonly WaitForSeconds WaitForAQuarterSec = new WaitForSeconds(0.25f);
    public static readonly WaitForSeconds WaitForASemiSec = new WaitForSeconds(0.5f);
    public static readonly WaitForSeconds WaitForThreeThirdSec = new WaitForSeconds(0.75f);
    public static readonly WaitForSeconds WaitForASec = new WaitForSeconds(1f);
    public static readonly WaitForSeconds WaitFor2Secs = new WaitForSeconds(2f);
    public static readonly WaitForSeconds WaitFor3Secs = new WaitForSeconds(3f);
    public static readonly WaitForSeconds WaitFor4Secs = new WaitForSeconds(4f);
    public static readonly WaitForSeconds WaitFor5Secs = new WaitForSeconds(5f);
    public static readonly WaitForFixedUpdate WaitForFixedUpdate = new WaitForFixedUpdate();
}
