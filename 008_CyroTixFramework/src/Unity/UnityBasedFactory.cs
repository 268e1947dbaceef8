/*
 * Caches a factory resolved from UnityBase.Container and resolves it again whenever that container
 * has been replaced, for example by Reinit.
 */
using Unity;

namespace CyroTix.Framework.Unity
{
	public abstract class UnityBasedFactory<TFactoryInterface> where TFactoryInterface : class
	{
		private volatile IUnityContainer _container;
		private volatile TFactoryInterface _factory;
		private readonly TFactoryInterface _defaultFactory;

		protected UnityBasedFactory(TFactoryInterface defaultFactory = null)
		{
			_defaultFactory = defaultFactory;
		}

		/// <summary>Signals if the factory was re-created (<c>true</c>) or not (<c>false</c>). If re-created, instances from the factory might be outdated!</summary>
		public bool NeedsReset()
		{
			if (_container != null && _container == UnityBase.Container)
				return false;

			// If resolving throws, the default factory is used when one was given. A null result,
			// or a failure with no default, keeps the previous factory, which starts as null.
			var newContainer = UnityBase.Container;
			try
			{
				var newFactory = newContainer.Resolve<TFactoryInterface>();
				if (newFactory != null)
					_factory = newFactory;
			}
			catch
			{
				if (_defaultFactory != null)
					_factory = _defaultFactory;
			}

			_container = newContainer;
			return true;
		}

		public TFactoryInterface Factory
		{
			get
			{
				NeedsReset();

				return _factory;
			}
		}
	}
}
