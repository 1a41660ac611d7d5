using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

using Shared.Core.Infrastructure.Logging;

using TypeRegistrationKey = System.Tuple<System.Type, string>;

namespace Shared.Core.Infrastructure
{
    /// <summary>
    /// Simple service locator
    /// </summary>
    public class Locator : ILocator
    {
        /// <summary>
        /// Process-wide default. It is not freezable, so Freeze has no effect on it.
        /// </summary>
        public static ILocator Instance { get; set; } = new Locator(false);

        private bool isFreezable;
        private bool isFrozen;
        /// <summary>
        /// Keyed by (type, contract). A null contract is its own key, distinct from every named
        /// contract.
        /// </summary>
        private readonly ConcurrentDictionary<TypeRegistrationKey, Func<object>> registry;

        /// <summary>
        /// Construct instance of locator
        /// </summary>
        /// <param name="isFreezable">Whether or not this locator can be frozen & unfrozen. A frozen locator will throw errors
        /// if a register or resolve is done to avoid using a locator in the incorrect state
        /// </param>
        public Locator(bool isFreezable = false)
        {
            registry = new ConcurrentDictionary<TypeRegistrationKey, Func<object>>();
            this.isFreezable = isFreezable;
            isFrozen = false;
        }

        /// <summary>
        /// Freeze the locator registry so that new objects cannot be registered and only resolved
        /// </summary>
        public void Freeze()
        {
            // On a non-freezable locator this does nothing, while Unfreeze always clears the flag.
            if (this.isFreezable)
            {
                this.isFrozen = true;
            }
        }

        /// <summary>
        /// Unfreeze the locator registry so that new objects can be registered and the locator can not resolve
        /// </summary>
        public void Unfreeze()
        {
            this.isFrozen = false;
        }

        /// <summary>
        /// The factory runs on every resolve. Its exceptions are logged and reported as a failed
        /// resolve, unless failOnFactoryException is set, in which case they are rethrown with
        /// their original stack.
        /// </summary>
        [DebuggerStepThrough]
        public bool TryResolve(Type type, string? contract, out object? result, bool failOnFactoryException = false)
        {
            var key = Tuple.Create(type, contract);
            if (this.registry.TryGetValue(key, out var factory))
            {
                try
                {
                    result = factory();
                    return true;
                }
                catch (Exception exception)
                {
                    Logger.Instance.LogMessage(nameof(Locator), LoggingLevel.Error, exception, "Failed to create type: {0}", type.FullName);

                    if (failOnFactoryException)
                    {
                        throw;
                    }
                }
            }

            result = default;
            return false;
        }

        /// <summary>
        /// Try to resolve a particular type (and optional contract) from the locator
        /// </summary>
        /// <typeparam name="T">type to resolve</typeparam>
        /// <param name="result">Target output result of type T</param>
        /// <returns>Whether or not the resolve was successful</returns>
        [DebuggerStepThrough]
        public bool TryResolve<T>(out T? result) where T : class
        {
            // Uses a null contract, so it finds only registrations made without a contract.
            return this.TryResolve(null, out result);
        }

        /// <summary>
        /// Try to resolve a particular type (and optional contract) from the locator
        /// </summary>
        /// <typeparam name="T">type to resolve</typeparam>
        /// <param name="contract">Optional contract to pass into the locator</param>
        /// <param name="result">Target output result of type T</param>
        /// <returns>Whether or not the resolve was successful</returns>
        [DebuggerStepThrough]
        public bool TryResolve<T>(string? contract, out T? result) where T : class
        {
            if (this.TryResolve(typeof(T), contract, out var obj))
            {
                // Still returns true when the created object is not a T; result is then null.
                result = obj as T;
                return true;
            }
            else
            {
                result = default;
                return false;
            }
        }

        /// <summary>
        /// Resolve a particular type (and optional contract)
        /// </summary>
        /// <typeparam name="T">Type to resolve</typeparam>
        /// <param name="contract">Optional contract to pass into the locator</param>
        /// <returns>An instance of the particular type</returns>
        /// <exception cref="KeyNotFoundException">Raised if the requested object of type T was not registered and resolvable in the locator</exception>
        [DebuggerStepThrough]
        public T Resolve<T>(string? contract = null) where T : class
        {
            // Unlike TryResolve, factory exceptions propagate here. Only a missing registration
            // becomes KeyNotFoundException.
            if (TryResolve(typeof(T), contract, out var obj, failOnFactoryException: true))
            {
                return obj as T;
            }

            throw this.CreateKeyNotFoundException(typeof(T), contract);
        }

        /// <summary>
        /// Register a particular type with the locator's internal registry
        /// </summary>
        /// <param name="factory">Delegate function that should be used to register a concrete instance of type T in to the locator</param>
        /// <param name="type">The type</param>
        /// <param name="contract">Optional contract to pass into the locator when resolving</param>
        [DebuggerStepThrough]
        public void Register(Func<object> factory, Type type, string? contract = null)
        {
            if (factory == null || type == null)
            {
                throw new ArgumentNullException("register expects arguments 'factory' and 'type' to be non-null");
            }

            // The frozen check is compiled only in DEBUG builds; elsewhere the call is removed and
            // a frozen locator still accepts registrations.
            CheckCanRegister();

            var key = Tuple.Create(type, contract);
            // Replaces any earlier registration for the same type and contract, so the last one
            // wins.
            this.registry[key] = factory;
        }

        /// <summary>
        /// Register a particular type (and optional contract) with the locator's internal registry
        /// </summary>
        /// <typeparam name="T">Type able to uniquely identfy a given registration</typeparam>
        /// <param name="factory">Delegate function that should be used to register a concrete instance of type T in to the locator</param>
        /// <param name="contract">Optional contract to pass into the locator</param>
        /// <returns>The Locator instance after registering, in order to support method chaining for multiple registrations.</returns>
        [DebuggerStepThrough]
        public ILocator Register<T>(Func<T> factory, string? contract = null) where T : class
        {
            this.Register(factory, typeof(T), contract);
            return this;
        }

        /// <summary>
        /// Register a singleton of type T (and optional contract) with the locator's internal registry
        /// </summary>
        /// <typeparam name="T">Type able to uniquely identfy a given registration</typeparam>
        /// <param name="value">The singleton value to register</param>
        /// <param name="contract">Optional contract to pass into the locator</param>
        /// <returns>The Locator instance after registering, in order to support method chaining for multiple registrations.</returns>
        [DebuggerStepThrough]
        public ILocator RegisterSingleton<T>(T value, string? contract = null) where T : class
        {
            // Every resolve returns this same captured instance.
            this.Register(() => value, typeof(T), contract);
            return this;
        }

        /// <summary>
        /// Register a lazy singleton of type T (and optional contract) with the locator's internal registry
        /// </summary>
        /// <typeparam name="T">Type able to uniquely identfy a given registration</typeparam>
        /// <param name="factory">Delegate function that should be used to register a concrete instance of type T in to the locator</param>
        /// <param name="contract">Optional contract to pass into the locator</param>
        /// <returns>The Locator instance after registering, in order to support method chaining for multiple registrations.</returns>
        [DebuggerStepThrough]
        public ILocator RegisterLazySingleton<T>(Func<T> factory, string? contract = null) where T : class
        {
            // Lazy<T> in its default thread-safe mode runs the factory at most once, on first
            // resolve. If the factory throws, the exception is cached and every later resolve
            // fails with it.
            var lazyObject = new Lazy<T>(factory);
            this.Register(() => lazyObject.Value, typeof(T), contract);
            return this;
        }

        [DebuggerStepThrough]
        public Lazy<T> CreateLazy<T>(string? contract = null) where T : class
        {
            // Lookup is deferred to the first read of Value, so the registration may happen after
            // this call. A missing one surfaces then, and Lazy caches that exception too.
            return new Lazy<T>(() => this.Resolve<T>(contract));
        }

        private KeyNotFoundException CreateKeyNotFoundException(Type type, string? contract = null)
        {
            return new KeyNotFoundException(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Unable to resolve type: {0} contract: {1}",
                    type,
                    contract ?? "(null)"));
        }

        /// <summary>
        /// Both checks are compiled away outside DEBUG, together with their call sites.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private void CheckCanRegister()
        {
            if (this.isFreezable && this.isFrozen)
            {
                throw new InvalidOperationException("Failed to register an object because the locator is frozen");
            }
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private void CheckCanResolve()
        {
            if (this.isFreezable && !this.isFrozen)
            {
                // Stops in an attached debugger before throwing, so the wrong-state resolve is
                // caught at its origin.
                Debugger.Break();
                throw new InvalidOperationException("Failed to resolve an object because the locator is in registration mode");
            }
        }
    }
}
