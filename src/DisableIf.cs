/*
 * Hides a UI object once, at Start or at OnEnable when disableOnEnable is set. It does so by
 * deactivating the object with its children and moving it to the scene root when its flags match
 * the running platform or GameState build flags.
 */
using UnityEngine;

//for destroying UI not wanted in specific builds.
public class DisableIf : MonoBehaviour
{
    public bool iOS;
    public bool Android;
    public bool Nook;
    public bool CarrierBilling;
    public bool ignoreIfCarrierBillingEnabled;
    public bool disableOnEnable; //truly disable this so that FindGameObjectWithTag works.

    bool debugAndroid;
    bool debugiOS;
    bool debugNook;


    private bool modificationsMade;

    void Start()
    {
        if (disableOnEnable) return;
        makeModifications();
    }

    void OnEnable()
    {
        if (!disableOnEnable) return;
        makeModifications();
    }

    private void makeModifications()
    {
        // Keeps repeated OnEnable calls from running the checks again.
        if (modificationsMade) return;
        // This return skips setting modificationsMade, so the checks run again on every later
        // call.
        if (ignoreIfCarrierBillingEnabled && GameState.ANDROID_FORTUMO_BILLING) return;
        // Android devices with GameState.NOOK set are left to the Nook check below.
        if (
            (Application.platform == RuntimePlatform.Android && Android && !GameState.NOOK) || (Android && debugAndroid)
            )
        {
            gameObject.SetActiveRecursively(false);
            gameObject.transform.parent = null;
        }

        if (
            (Application.platform == RuntimePlatform.IPhonePlayer && iOS) || (iOS && debugiOS)
            )
        {
            gameObject.SetActiveRecursively(false);
            gameObject.transform.parent = null;
        }

        if (
            (GameState.NOOK && Nook) || (Nook && debugNook)
            )
        {
            gameObject.SetActiveRecursively(false);
            gameObject.transform.parent = null;
        }


        // Setting all three platform flags hides it on every platform, and CarrierBilling below
        // hides it unconditionally.
        if (iOS && Android && Nook)
        {
            gameObject.SetActiveRecursively(false);
            gameObject.transform.parent = null;
        }

        if (CarrierBilling)
        {
            gameObject.SetActiveRecursively(false);
            gameObject.transform.parent = null;
        }
        modificationsMade = true;
    }
}
