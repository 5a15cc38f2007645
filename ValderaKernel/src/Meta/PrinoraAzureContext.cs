using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Services;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Threading;

namespace Valdera.Kernel.Meta
{
   /// <summary>
   /// Contexte principal d'une hiérarchie de composants du bizlog
   /// </summary>
   public class PrinoraAzureContext
   {
      /// <summary>
      /// Created on first read of RootObject and kept for the life of this context unless replaced
      /// through the internal setter.
      /// </summary>
      VallaraBaseObject _rootObject;
      VallaraBaseWorld _world;
      PrinoraSqlConnectionInfo _cnxInfo;
      PrinoraFatalException _fatalException = null;

      public PrinoraAzureContext(VallaraBaseWorld world, PrinoraSqlConnectionInfo cnxInfo)
      {
         _world = world;
         _cnxInfo = cnxInfo;
      }

      public VallaraBaseObject RootObject
      {
         get 
         {
            // A recorded fatal error makes every later access rethrow it, so no root object is
            // built or returned after it.
            if (_fatalException != null)
            {
               throw _fatalException;
            }
            if (_rootObject == null)
            {
               // The root factory must produce a PrinoraBaseMainManager, since the cast after Init
               // throws otherwise; Init runs before InitMainManager so the context is attached
               // first.
               try
               {
                  _rootObject = (VallaraBaseObject)_world.RootFactory.NewInstance();
                  _rootObject.Init(this);
                  ((PrinoraBaseMainManager)_rootObject).InitMainManager(); 
               }
               catch
               {
                  _rootObject = null;
                  throw;
               }
            }
            return _rootObject; 
         }
         internal set
         {
            _rootObject = value;
         }
      }

      public PrinoraSqlConnectionInfo ConnectionInfo
      {
         get { return _cnxInfo; }
      }

      public VallaraBaseWorld World
      {
         get { return _world; }
      }

   }
}
