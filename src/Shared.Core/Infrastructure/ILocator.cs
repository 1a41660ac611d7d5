using System;

namespace Shared.Core.Infrastructure
{
    /// <summary>
    /// Abstraction for services that have life time and creation control needs.
    /// </summary>
    /// <remarks>
    /// A complete and simple abstraction for service location that permits
    /// registrations with recycling scopes (singleton, per thread, and transient).
    /// </remarks>
    public interface ILocator
    {
        // From type system to instance
        bool TryResolve(Type type, string contract, out object result, bool failOnFactoryException = false);

        // From actual type
        bool TryResolve<T>(out T result)
            where T : class;

        // From actual type with contract
        bool TryResolve<T>(string contract, out T result)
            where T : class;

        // From actual type with contract with a default value if not resolved
        T Resolve<T>(string contract = null)
            where T : class;

        // From function or factory methods, transient or per thread reuse
        ILocator Register<T>(Func<T> factory, string contract = null)
            where T : class;

        /// <summary>
        /// Non-generic form for callers that hold only a Type. It returns void, so it cannot be
        /// chained like Register&lt;T&gt;.
        /// </summary>
        void Register(Func<object> factory, Type serviceType, string contract);

        // Typical Registrations
        ILocator RegisterSingleton<T>(T value, string contract = null)
            where T : class;

        /// <summary>
        /// The factory runs on first resolve, not at registration as with RegisterSingleton.
        /// </summary>
        ILocator RegisterLazySingleton<T>(Func<T> factory, string contract = null)
            where T : class;

        // Funky stuff
        Lazy<T> CreateLazy<T>(string contract = null)
            where T : class;

        // Lock registrations, optimize
        void Freeze();

        /// <summary>
        /// Reverses Freeze so registrations can change again.
        /// </summary>
        void Unfreeze();
    }
}
