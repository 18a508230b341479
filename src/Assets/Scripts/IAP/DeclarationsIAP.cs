/*
 * Holds four mutable static in-app purchase product identifiers; the class derives from
 * MonoBehaviour but adds no behaviour of its own.
 */
using UnityEngine;

public class DeclarationsIAP : MonoBehaviour
{
    //Diamonds Packi
    public static string IAP_XXLPACK = "com.renridex.darkesthunters.xxlpack";
    public static string IAP_BIGPACK = "com.renridex.darkesthunters.bigpack";
    public static string IAP_MEDIUMPACK = "com.renridex.darkesthunters.mediumpack";
    public static string IAP_SUBSCRIPTION = "com.renridex.darkesthunters.vip_new";
}
