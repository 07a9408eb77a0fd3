/*
 * Couples two wheels each physics step: the difference in their compression, times coefficient,
 * goes to wheel1 as anti-roll force and its negation to wheel2.
 */
using UnityEngine;

public class TSAntiRollBar : MonoBehaviour
{
   public TSSimpleCar_Wheel wheel1;
   public TSSimpleCar_Wheel wheel2;
   public float coefficient = 6000f;

   private void FixedUpdate()
   {
      float antiRollBarForce = (wheel1.compression - wheel2.compression) * coefficient;
      wheel1.AntiRollBarForce = antiRollBarForce;
      wheel2.AntiRollBarForce = -antiRollBarForce;
   }
}
