/*
 * Destroys the object on Awake when the device tier is at or below the chosen one: a Low setting
 * removes it only on Low devices, a Mid setting on Low or Mid, any other setting never.
 */
using UnityEngine;

public class DestroyOnLowEndDevice : MonoBehaviour {

  public DevicePerformance destroyIfDeviceIsOfType = DevicePerformance.Mid;

  private void Awake()
  {
    if (destroyIfDeviceIsOfType == DevicePerformance.Low && ConditionalCompile.DeviceRange == DevicePerformance.Low)
    {
      Destroy(gameObject);
    }
    else if (destroyIfDeviceIsOfType == DevicePerformance.Mid && (ConditionalCompile.DeviceRange == DevicePerformance.Low || ConditionalCompile.DeviceRange == DevicePerformance.Mid))
    {
      Destroy(gameObject);
    }
  }
}
