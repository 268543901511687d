namespace Dorleria.NetExam.Infrastructure.IoC
{
    /// <summary>
    /// How long an object resolved from the container lives.
    /// </summary>
    public enum EIoCLifetimeMode
    {
        /// <summary>
        /// Lives while its requester holds it.
        /// </summary>
        SingleRequest,

        /// <summary>
        /// One instance shared by everything the container builds.
        /// </summary>
        Shared,

        /// <summary>
        /// A new instance on every resolve.
        /// </summary>
        Transient,

        /// <summary>
        /// One instance for the life of the container.
        /// </summary>
        Persistant
    }
}
