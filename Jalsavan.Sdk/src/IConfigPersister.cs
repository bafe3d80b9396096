/*
 * A persister loads and saves one config object at FilePath; its factory creates persisters by
 * config name.
 */
using System;

namespace Jalsavan.Sdk
{
    public interface IConfigPersister
    {
        object Load();
        void Save(object config);

        Type ConfigType { get; }
        string FilePath { get; }
    }

    public interface IConfigPersisterFactory
    {
        bool CanCreate(string configName);

        IConfigPersister Create(string configName);
    }
}
