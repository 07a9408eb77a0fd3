/*
 * Drives a pedestrian's Animator from the traffic AI. Start registers two callbacks on the
 * TSTrafficAI component: one stores throttle minus brake (clamped to 0..1) as speed and stores
 * steering as direction, and the other reports the body's world-space z velocity as car speed.
 * Each frame, Update passes the stored values to Locomotion.Do, scaling steering to ±45.
 */
using UnityEngine;

public class PedestrianController : MonoBehaviour {

   protected Animator animator;
   private float speed;
   public float direction;
   private Locomotion locomotion;
   private Rigidbody body;

   void Start()
   {
      body = GetComponent<Rigidbody>();
      animator = GetComponent<Animator>();
      locomotion = new Locomotion(animator);
      TSTrafficAI tsTrafficAI = GetComponent<TSTrafficAI>();
      tsTrafficAI.OnUpdateAI = OnAIUpdate;
      tsTrafficAI.UpdateCarSpeed = UpdateSpeed;
   }

   private void UpdateSpeed(out float carSpeed)
   {
      carSpeed = body.velocity.z;
   }

   private void OnAIUpdate(float steering, float brake, float throttle, bool isUpSideDown)
   {
      speed = Mathf.Clamp01(throttle - brake);
      direction = steering;
   }

   void Update()
   {
      if (animator)
      {
         if (body.constraints != RigidbodyConstraints.FreezeRotation)
         {
            body.constraints = RigidbodyConstraints.FreezeRotation;
         }
         locomotion.Do(speed, 45f * direction);
      }
   }
}
