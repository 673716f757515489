using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FlexNA.Framework.Physics
{
    /// <summary>
    /// Every setter saves the old current value into previousState first. Derived values therefore
    /// compare the last two assignments, not time steps.
    /// </summary>
    public class PhysicsData
    {
        /// <summary>
        /// Gets or sets the object's velocity. 
        /// </summary>
        public Vector2 Velocity
        {
            get { return currentState.Velocity; }
            set
            {
                previousState.Velocity = currentState.Velocity;
                currentState.Velocity = value;
            }
        }

        public float RadialDistance
        {
            get { return currentState.RadialDistance; }
            set
            {
                previousState.RadialDistance = currentState.RadialDistance;
                currentState.RadialDistance = value;
            }
        }

        /// <summary>
        /// Gets or sets the object's mas.
        /// </summary>
        public float Mass
        {
            get { return currentState.Mass; }
            set
            {
                previousState.Mass = currentState.Mass;
                currentState.Mass = value;
            }
        }

        /// <summary>
        /// Gets or sets the object's angular velocity.
        /// </summary>
        public float AngularSpeed
        {
            get { return currentState.AngularSpeed; }
            set
            {
                previousState.AngularSpeed = currentState.AngularSpeed;
                currentState.AngularSpeed = value;
            }
        }

        /// <summary>
        /// Gets the linear force of the object.
        /// </summary>
        public Vector2 Force
        {
            get { return Mass * GetAcceleration(); }
        }

        public PhysicsState PreviousState
        {
            get { return previousState; }
            private set { previousState = value; }
        }
        
        
        /// <summary>
        /// Gets the object's acceleration.
        /// </summary>
        public Vector2 GetAcceleration()
        {
            // This is the change in velocity between the last two sets, with no time term. Setting
            // the same value twice makes it zero.
            return Velocity - previousState.Velocity;
        }

        /// <summary>
        /// Gets the object's angular acceleration. 
        /// </summary>
        public float GetAngularAcceleration()
        {
            return AngularSpeed - previousState.AngularSpeed;
        }

        /// <summary>
        /// Gets the tangential speed of the object.
        /// </summary>
        public float GetTangentialSpeed()
        {
            return RadialDistance * AngularSpeed;
        }

        /// <summary>
        /// Gets the tangential acceleration of the object.
        /// </summary>
        public float GetTangentialAcceleration()
        {
            return RadialDistance * GetAngularAcceleration();
        }

        /// <summary>
        /// Gets the centripetal acceleration of the object.
        /// This is the component of force that attracts the object in a curve towards the center of the curve.
        /// (Works independent of tangential acceleration.)
        /// </summary>
        public float GetCentripetalAcceleration()
        {
            // v squared over r, so a RadialDistance of 0 gives infinity or NaN.
            return Velocity.LengthSquared() / RadialDistance;
        }

        /// <summary>
        /// Gets teh total acceleration of an object.
        /// </summary>
        public float GetTotalAcceleration()
        {
            return (float)Math.Sqrt((GetTangentialAcceleration() * GetTangentialAcceleration()) + (GetCentripetalAcceleration() * GetCentripetalAcceleration()));
        }

        /// <summary>
        /// Gets the centripetal force of an object.
        /// </summary>
        public float GetCentripetalForce()
        {
            return Mass * GetCentripetalAcceleration();
        }

        /// <summary>
        /// Gets the tangential force of an object.
        /// </summary>
        public float GetTangentialForce()
        {
            return Mass * GetTangentialAcceleration();
        }

        /// <summary>
        /// Gets the torque of an object.
        /// </summary>
        public float GetTorque()
        {
            // Example: mass 2, radius 3, angular acceleration 0.5 gives a torque of 9.
            return Mass * RadialDistance * RadialDistance * GetAngularAcceleration();
        }

        /// <summary>
        /// Gets the moment of inertia for an objects.
        /// Note1: the moment of inertia of an object in its most basic form is the object's mass multplied by 
        /// the square of the object's distance to the center of rotation.
        /// Note2: for certain shapes the moment of inertia can be different as infinitesimal mass elements of the object
        /// and the distance between them uniformly varies (assuming the center of rotation is the same).
        /// </summary>
        public float GetMomentOfIntertia()
        {
            return Mass * RadialDistance * RadialDistance;
        }

        /// <summary>
        /// Gets the angular momentum of an object.
        /// </summary>
        public float GetAngularMomentum()
        {
            return GetMomentOfIntertia() * AngularSpeed;
        }

        /// <summary>
        /// Gets the momentum of an object.
        /// </summary>
        public Vector2 GetMomentum()
        {
            return Mass * Velocity;
        }

        /// <summary>
        /// Applies a force to an object by increasing its speed: the incoming mass times its
        /// acceleration, divided by this object's mass.
        /// </summary>
        public void ApplyForce(float incomingMass, Vector2 incomingAcceleration)
        {
            // Each call goes through the Velocity setter, which overwrites previousState, so two
            // calls in one step make acceleration show only the last one.
            Velocity += incomingMass * incomingAcceleration / Mass;
        }

        /// <summary>
        /// Applys a force to an opposing object by increasing its speed.
        /// </summary>
        public void ApplyOpposingForce(float mass)
        {
            // Example: velocity (4, 0) with mass 0.25 becomes (3, 0). A mass of 1 stops the
            // object.
            this.Velocity -= currentState.Velocity * mass;
        }


        private PhysicsState currentState;
        private PhysicsState previousState;

 
        /// <summary>
        /// Both states start with default fields, so Mass and RadialDistance are 0 until they are
        /// set.
        /// </summary>
        public PhysicsData()
        {
            currentState = new PhysicsState();
            previousState = new PhysicsState();            
        }

        public class PhysicsState
        {
            public Vector2 Velocity { get; internal set; }
            public float RadialDistance { get; internal set; }
            public float Mass { get; internal set; }
            public float AngularSpeed { get; set; }
        }
    }
}
