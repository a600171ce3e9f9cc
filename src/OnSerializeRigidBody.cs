/// <summary>
/// Available options for serializing the velocity and angular velocity of a rigidbody.
/// </summary>
public enum OnSerializeRigidBody
{
    /// <summary>
    /// All is 2, after the two single options.
    /// </summary>
    OnlyVelocity = 0,
    OnlyAngularVelocity=1,
    All = 2,
}
