/*
 * Dependency container that maps a requested type either to a registered class or to a stored
 * instance. Get returns a stored instance when one exists. Otherwise it builds the registered
 * class through the public constructor with the most parameters it can fill, resolving those
 * parameters recursively. It then caches the result as the one instance for that requested type
 * and runs every property injector on it. Injectors run only when an instance is registered or
 * built, so an injector added later never reaches objects that already exist.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Reflection;
using MideRel.Utils;
#endregion

namespace MideRel.Ioc {
	public class JBIocContainer : IIocContainer {
		#region Constants

		const string WRONG_REGISTRATION                 = "Class {0} does not inherit/implement {1}"; // 0 - cur type, 1 - cur source
        const string UNABLE_TO_CREATE_NOT_REGISTERED_FORMAT = "Unable to create since {0} it is not registered";
		const string UNABLE_TO_CREATE_NO_VALID_FORMAT       = "Unable to create {0}, since there is no valid constructor";
		const string UNABLE_TO_CREATE_DEPENDENCY_FORMAT     = "Unable to construct {0}, since dependency {1} is not registered";
		
		#endregion

        #region Fields

        /// <summary>
        /// Requested type to concrete class. _createdConcretes holds one instance per requested
        /// type, whether the container built it or a caller supplied it.
        /// </summary>
        protected readonly IDictionary<Type, Type> _registeredTypes     = new Dictionary<Type, Type>();
        protected readonly IDictionary<Type, object> _createdConcretes  = new Dictionary<Type, object>();
        protected readonly IList<IPropertyInjector> _propertyInjectors  = new List<IPropertyInjector>();

        #endregion

        #region Public Methods

		public void Register<T, TConcrete>() where TConcrete : class, T {
			Register( typeof( T ), typeof( TConcrete ) );
		}

		public void Register( Type sourceType, Type concreteType ) {
			ArgumentValidator.AssertNotNull( sourceType, "sourceType" );
			ArgumentValidator.AssertNotNull( concreteType, "concreteType" );

			// Only class types are accepted as concretes, so a struct or interface fails here.
			if ( !concreteType.IsClass || !concreteType.IsInheritingFrom( sourceType ) ) {
				throw new InvalidOperationException( string.Format( WRONG_REGISTRATION, concreteType.FullName, sourceType.FullName ) );
			}
			
			Type current;
			if ( !_registeredTypes.TryGetValue( sourceType, out current ) ) {
				_registeredTypes.Add( sourceType, concreteType );
			}
			else {
				current = concreteType;
				_registeredTypes[sourceType] = current;
				
				// Removing the cached instance means the next Get builds the new class. This also
				// discards an instance supplied through the instance overload for the same type.
				_createdConcretes.Remove( sourceType );	
			}
		}

		/// <summary>
		/// Stored instances win over class mappings in GetObject, so this overrides any type
		/// registration for T until T is registered as a type again.
		/// </summary>
		public void Register<T, TConcrete>( TConcrete concreteInstance ) where TConcrete : class, T {
			ArgumentValidator.AssertNotNull( concreteInstance, "concreteInstance" );
	
			Type sourceType = typeof( T );
			
			// Injection runs before storing, so an injector that throws leaves nothing registered.
			InjectProperties( concreteInstance );
			
			if ( _createdConcretes.ContainsKey( sourceType ) ) {
				_createdConcretes[ sourceType ] = concreteInstance;
			}
			else {
				_createdConcretes.Add( sourceType, concreteInstance );	
			}
		}

		public T Get<T>() {
			return ( T )GetObject( typeof( T ) );
		}
		
		public void RegisterPropertyInjector( IPropertyInjector injector ) {
			ArgumentValidator.AssertNotNull( injector, "injector" );
			// Contains uses the injector's Equals, so adding the same injector twice has no
			// effect.
			if ( _propertyInjectors.Contains( injector ) ) {
				return;
			}
			_propertyInjectors.Add( injector );
		}

        #endregion

        #region Class Methods

        private object GetObject( Type sourceType ) {
            if ( sourceType == null ) {
                return null;
            }
            
			object retVal;
			if ( _createdConcretes.TryGetValue( sourceType, out retVal ) ) {
				return retVal;
			}
				
			Type registered;
			if ( !_registeredTypes.TryGetValue( sourceType, out registered ) ) {
				throw new InvalidOperationException( string.Format( UNABLE_TO_CREATE_NOT_REGISTERED_FORMAT, sourceType.FullName ) );
			}
			
			object[] arguments = GetConstructorDependencies( registered );
			
			retVal = Activator.CreateInstance( registered, arguments );
			// Caching before injection means an injector that calls Get for this same type
			// receives this instance.
			_createdConcretes.Add( sourceType, retVal );
			
			InjectProperties( retVal );
			
			return retVal;
		}
		
		private void InjectProperties( object injectionTarget ) {
			if ( injectionTarget == null ) {
				return;
			}
			foreach ( IPropertyInjector propertyInjector in _propertyInjectors ) {
				propertyInjector.Inject( injectionTarget );
			}
		}
		
		private object[] GetConstructorDependencies( Type concreteType ) {
			ConstructorInfo validConstructor = GetValidConstructor( concreteType );
			
			if ( validConstructor == null ) {
				throw new InvalidOperationException( string.Format( UNABLE_TO_CREATE_NO_VALID_FORMAT, concreteType.FullName ) );
			}
			
			ParameterInfo[] parameters = validConstructor.GetParameters();
			
			List<object> retVal = new List<object>();
			foreach ( ParameterInfo parameterInfo in parameters ) {
				try {
					// A parameter that is neither resolvable nor optional would be skipped here.
					// GetValidConstructor only picks constructors where that cannot happen, so the
					// arguments line up with the parameters.
					if ( CouldHaveInstance( parameterInfo.ParameterType ) ) {
						retVal.Add( GetObject( parameterInfo.ParameterType ) );
					}
					else if ( parameterInfo.IsOptional ) {
						// An optional parameter the container can't supply receives its declared
						// default value.
						retVal.Add( parameterInfo.DefaultValue );
					}
				}
				catch ( Exception e ) {
					// Any failure while resolving a dependency, including failures from deeper
					// levels, is rethrown naming this type and parameter, with the cause kept as
					// the inner exception.
					throw new InvalidOperationException( string.Format( UNABLE_TO_CREATE_DEPENDENCY_FORMAT, concreteType.FullName, parameterInfo.ParameterType.FullName ), e );
				}
			}
			
			return retVal.ToArray();
		}

        private ConstructorInfo GetValidConstructor( Type concreteType ) {
            ConstructorInfo[] constructors = concreteType.GetConstructors( BindingFlags.Public | BindingFlags.Instance );
			
			List<ConstructorInfo> sortedByParamLength = new List<ConstructorInfo>( constructors );
			// Negating the comparison sorts by parameter count, largest first. For example,
			// constructors with 3, 0 and 1 parameters are tried in the order 3, 1, 0. List.Sort is
			// unstable, so constructors with equal counts may come in any order.
			sortedByParamLength.Sort( ( constructorA, constructorB ) => -constructorA.GetParameters().Length.CompareTo( constructorB.GetParameters().Length ) );
	
			ConstructorInfo retVal = null;
			foreach ( ConstructorInfo ctor in sortedByParamLength ) {
				 retVal = ctor;
				 
				 ParameterInfo[] parameters = ctor.GetParameters();
				 foreach ( ParameterInfo parameterInfo in parameters ) {
					 // Only checks that a parameter is known or optional. It does not check that
					 // building that parameter will succeed.
					 if ( !CouldHaveInstance( parameterInfo.ParameterType ) && !parameterInfo.IsOptional ) {
						retVal = null;
						break;
					 }
				 }
				 
				 if ( retVal != null ) {
				 	break;
				 }
			}
			
			// Null when no public instance constructor qualifies, which is reported as an error by
			// GetConstructorDependencies.
			return retVal;			
		}

        private bool CouldHaveInstance( Type requestedType ) {
			// A type counts as resolvable if it has a stored instance or a class mapping.
			return _createdConcretes.ContainsKey( requestedType ) || _registeredTypes.ContainsKey( requestedType );
		}

        #endregion
    }
}
