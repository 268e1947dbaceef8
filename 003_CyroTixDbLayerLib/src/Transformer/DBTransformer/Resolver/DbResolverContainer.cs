namespace CyroTix.DbLayer.Lib.Transformer.DBTransformer.Resolver {
    using System.Collections.Generic;

    using CyroTix.DbLayer.Lib.Parser;


    /// <summary>
    /// Контейнер для обработчиков объектов БД
    /// </summary>
    public class DbResolverContainer {
        // Список обработчиков
        private readonly Dictionary<TransformDelegate, object> _dbResolverDictionary = new Dictionary<TransformDelegate, object>();


        #region Добавление/Выполнение обработчиков

        /// <summary>
        /// Добавление обработчика объекта БД
        /// </summary>
        /// <param name="dbResolver">Обработчик объектов в БД</param>
        public void Add(TransformDelegate dbResolver) {
            // Delegates compare by target and method list, so adding an equal delegate twice is a
            // no-op; each handler is kept once. A null handler makes the dictionary throw.
            if( !this._dbResolverDictionary.ContainsKey( dbResolver ) ) {
                this._dbResolverDictionary.Add( dbResolver, null );
            }
        }

        /// <summary>
        /// Выполнение обработчиков объекта БД
        /// </summary>
        public void Resolve(INode transInfo) {
            // Enumeration order of Dictionary keys is not guaranteed, so handlers must not depend
            // on running in insertion order. Adding a handler from inside one throws.
            foreach (TransformDelegate dbResolver in this._dbResolverDictionary.Keys) {
                dbResolver.Invoke(transInfo);
            }
        }

        #endregion Добавление/Выполнение обработчиков

    }
}
