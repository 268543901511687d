namespace Dorleria.NetExam.Infrastructure.IoC
{
    /// <summary>
    /// Registers contracts in the program's container; each call returns the registrator, so calls
    /// chain.
    /// </summary>
    public interface IIoCRegistrator
    {
        IIoCRegistrator Register<TInterface, TTargetType>(EIoCLifetimeMode lifetimeMode = EIoCLifetimeMode.SingleRequest)
            where TInterface : class
            where TTargetType : class, TInterface;

        IIoCRegistrator Register<TInterface>(TInterface instance) where TInterface : class;
    }
}
