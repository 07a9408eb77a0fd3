using UnityEngine;

public class CarControllerJStoCS : MonoBehaviour {
	
	public WheelCollider[] wheels = new WheelCollider[4];
	public GameObject[] tires = new GameObject[4];
	public Vector3 centerOfGravity;
	
	public float maxTorque = 1000.0f;
	public float maxReverseTorque = 500.0f;
	public float maxSteer = 25.0f;
	public float decellarationRate = 10.0f;
	
	private float dragStartVelocity;
	private float dragMaxVelocity;
	private float maxVelocity;
	public float maxSpeed = 150.0f;
	public float maxDrag = 1.0f;
	private float originalDrag;
	
	public GUITexture gasPedal;//Texture for the mobile pedal controls.
	public GUITexture brakePedal;
	public GUITexture leftPedal;
	public GUITexture rightPedal;
	
	public bool mobileInput;
	
	private Rigidbody rb;//Handles phys collisions
	
	private int throttleInput;//Used exclusively by mobile
	
	private float currentSpeed;//Calculates speed used in engine sound
	public int gear;//Decides which "Gear Ratio" the engine sound should be using
	public float[] GearRatio;//Used to determine when to shift between engine sounds
	
	private float sqrDragStartVelocity;
	private float sqrDragVelocityRange;
	private float sqrMaxVelocity;
	
	// Use this for initialization
	void Awake () {
		// With maxSpeed 150, drag starts rising above 75 and reaches maxDrag at 150.
		dragStartVelocity = maxSpeed / 2;
		dragMaxVelocity = maxSpeed;
		// Initialize below is passed maxSpeed itself, so the cap ends at maxSpeed, not this half
		// value.
		maxVelocity = maxSpeed / 2;
		originalDrag = GetComponent<Rigidbody>().drag;
		rb = GetComponent<Rigidbody>();
		Initialize (dragStartVelocity, dragMaxVelocity, maxSpeed, maxDrag);
	}
	void Start () {
		// Set in Start, after Awake has cached rb and the drag values.
		GetComponent<Rigidbody>().centerOfMass = centerOfGravity;
	}

	void Initialize(float dragStartVelocity, float dragMaxVelocity, float maxVelocity, float maxDrag) {
		this.dragStartVelocity = dragStartVelocity;
		this.dragMaxVelocity = dragMaxVelocity;
		this.maxVelocity = maxVelocity;
		this.maxDrag = maxDrag;
		// Squared so CapSpeed compares against sqrMagnitude without a square root. With 75 the
		// threshold is 5625.
		sqrDragStartVelocity = dragStartVelocity * dragStartVelocity;
		sqrDragVelocityRange = dragMaxVelocity * dragMaxVelocity - sqrDragStartVelocity;
		sqrMaxVelocity = maxVelocity * maxVelocity;
	}
	//Used to control the car
	public void Move(float v, float h){
			// Only one of DriveMobile and Drive acts, chosen by mobileInput.
			DriveMobile ();
			Drive (v, h);
			// Runs before CalculateSpeed, so the pitch uses the speed from the previous call.
			EngineSound ();
			CalculateSpeed ();
			CapSpeed();
			AllignWheels ();
	}
	void FixedUpdate () {}
	
	// Forces the tires to rotate with the wheels.  No affect on collider.
	void AllignWheels(){
		// wheels and tires must both hold four entries, paired by index.
		for (int i = 0; i < 4; i++){
			Quaternion rotation;Vector3 position;
			wheels[i].GetWorldPose(out position, out rotation);
			tires[i].transform.position = position;
			tires[i].transform.rotation = rotation;
		}
	}
	//Power-based drag speed caps
	void CapSpeed(){
		Vector3 velo = rb.velocity;
		float sqrSpeed = velo.sqrMagnitude;
		// Below the threshold drag is restored, so drag only rises above the start speed.
		if (sqrSpeed > sqrDragStartVelocity){//checks to see if the drag phys mode should still be engaged
			GetComponent<Rigidbody>().drag = Mathf.Lerp(originalDrag, maxDrag, Mathf.Clamp01((sqrSpeed - sqrDragStartVelocity) / sqrDragVelocityRange));//changes the drag value based on speed
			if (sqrSpeed > sqrMaxVelocity){//turns the speed back down if it's too high
				// Keeps the direction and trims the length. A speed of 160 with cap 150 becomes
				// exactly 150 along the same heading.
				rb.velocity = velo.normalized * maxVelocity;
			}
		}
		else{//no drag reset
			rb.drag = originalDrag;
		}
	}
	void CalculateSpeed(){
		// Doubled and rounded, so 12.3 becomes 25. The same scale must be used for GearRatio.
		currentSpeed = GetComponent<Rigidbody>().velocity.magnitude * 2;
		currentSpeed = Mathf.Round(currentSpeed);
	}
	void DriveMobile () {
		if(!mobileInput){
			return;
		}
		//makes fake input keys for the mobile controls
		foreach (Touch touch in Input.touches){
			// Gas
			if (touch.phase == TouchPhase.Stationary && gasPedal.HitTest(touch.position)){ //This section plays the same for the other pedals as well
				throttleInput = 1;
				wheels[0].motorTorque = maxTorque * throttleInput;
				wheels[1].motorTorque = maxTorque * throttleInput;
				wheels[2].motorTorque = maxTorque * throttleInput;
				wheels[3].motorTorque = maxTorque * throttleInput;
				wheels[0].brakeTorque = 0;
				wheels[1].brakeTorque = 0;
				wheels[2].brakeTorque = 0;
				wheels[3].brakeTorque = 0;
			}
			else if (touch.phase == TouchPhase.Ended && gasPedal.HitTest(touch.position)){
				throttleInput = 0;
				wheels[0].motorTorque = 0;
				wheels[1].motorTorque = 0;
				wheels[2].motorTorque = 0;
				wheels[3].motorTorque = 0;
				wheels[0].brakeTorque = decellarationRate;
				wheels[1].brakeTorque = decellarationRate;
				wheels[2].brakeTorque = decellarationRate;
				wheels[3].brakeTorque = decellarationRate;
			}
			// Brake
			if (touch.phase == TouchPhase.Stationary && brakePedal.HitTest(touch.position)){
				throttleInput = -1;
				wheels[0].motorTorque = maxTorque * throttleInput;
				wheels[1].motorTorque = maxTorque * throttleInput;
				wheels[2].motorTorque = maxTorque * throttleInput;
				wheels[3].motorTorque = maxTorque * throttleInput;
				wheels[0].brakeTorque = 0;
				wheels[1].brakeTorque = 0;
				wheels[2].brakeTorque = 0;
				wheels[3].brakeTorque = 0;
			}
			else if (touch.phase == TouchPhase.Ended && brakePedal.HitTest(touch.position)){
				throttleInput = 0;
				wheels[0].motorTorque = 0;
				wheels[1].motorTorque = 0;
				wheels[2].motorTorque = 0;
				wheels[3].motorTorque = 0;
				wheels[0].brakeTorque = decellarationRate;
				wheels[1].brakeTorque = decellarationRate;
				wheels[2].brakeTorque = decellarationRate;
				wheels[3].brakeTorque = decellarationRate;
			}
			// Left
			if (touch.phase == TouchPhase.Stationary && leftPedal.HitTest(touch.position)){
				// Only the front wheels, 0 and 1, steer.
				wheels[0].steerAngle = -maxSteer;
				wheels[1].steerAngle = -maxSteer;
			}
			else if (touch.phase == TouchPhase.Ended && leftPedal.HitTest(touch.position)){
				wheels[0].steerAngle = 0;
				wheels[1].steerAngle = 0;
			}
			// Right
			if (touch.phase == TouchPhase.Stationary && rightPedal.HitTest(touch.position)){
				wheels[0].steerAngle = maxSteer;
				wheels[1].steerAngle = maxSteer;
			}
			else if (touch.phase == TouchPhase.Ended && rightPedal.HitTest(touch.position)){
				wheels[0].steerAngle = 0;
				wheels[1].steerAngle = 0;
			}
		}
	}
	//unused
	void Drive () {
		if(mobileInput){
			return;
		}
		//transforms commands into physics
		wheels[0].motorTorque = maxTorque * Input.GetAxis("Vertical");
		wheels[1].motorTorque = maxTorque * Input.GetAxis("Vertical");
		wheels[2].motorTorque = maxTorque * Input.GetAxis("Vertical");
		wheels[3].motorTorque = maxTorque * Input.GetAxis("Vertical");
		wheels[0].steerAngle = maxSteer * Input.GetAxis("Horizontal");
		wheels[1].steerAngle = maxSteer * Input.GetAxis("Horizontal");
		// Limits torque only once wheel 0 already turns backward. While still rolling forward, a
		// negative input gets full torque and acts as braking.
		if(Input.GetAxis("Vertical") < 0 && wheels[0].rpm < 0){//speed cap when reversing
			wheels[0].motorTorque = -maxReverseTorque;
			wheels[1].motorTorque = -maxReverseTorque;
			wheels[2].motorTorque = -maxReverseTorque;
			wheels[3].motorTorque = -maxReverseTorque;
		}
	}
	
	void Drive(float v, float h){
		if(mobileInput){
			return;
		}
		//transforms commands into physics
		wheels[0].motorTorque = maxTorque * v;
		wheels[1].motorTorque = maxTorque * v;
		wheels[2].motorTorque = maxTorque * v;
		wheels[3].motorTorque = maxTorque * v;
		wheels[0].steerAngle = maxSteer * h;
		wheels[1].steerAngle = maxSteer * h;
		// Limits torque only once wheel 0 already turns backward. While still rolling forward, a
		// negative v gets full torque and acts as braking.
		if(v < 0 && wheels[0].rpm < 0){//speed cap when reversing
			wheels[0].motorTorque = -maxReverseTorque;
			wheels[1].motorTorque = -maxReverseTorque;
			wheels[2].motorTorque = -maxReverseTorque;
			wheels[3].motorTorque = -maxReverseTorque;
		}
	}
	// Engine sounds
	void EngineSound () {
		int i = 0;
		// GearRatio must ascend. i becomes the first gear whose top exceeds the speed.
		for(; i < GearRatio.Length; i++){
			if(GearRatio[i] > currentSpeed){
				break;
			}
		}
		// Past the last entry the top gear is reused, so pitch climbs beyond 1.8.
		if(i == GearRatio.Length && i > 0){//above the top gear
			i = GearRatio.Length - 1;
		}
		float gearMinValue = 0;
		float gearMaxValue = 0;
		if(i == 0){//Lower endpoint
			gearMinValue = 0;
		}
		else{
			gearMinValue = GearRatio[i-1];
		}
		gearMaxValue = GearRatio[i];
		float gearDifference = currentSpeed - gearMinValue;
		float speedDifference = gearMaxValue - gearMinValue;
		// Pitch runs from 0.8 at the gear's bottom to 1.8 at its top. With GearRatio {20, 40} and
		// speed 30, it is (30-20)/(40-20)+0.8 = 1.3.
		float enginePitch = gearDifference / speedDifference + .8f;
		GetComponent<AudioSource>().pitch = enginePitch;
		gear = i;
	}
	
	void OnGUI () {
	}
	


}
