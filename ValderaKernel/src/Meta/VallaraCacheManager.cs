/*
 * Keeps a registry from string keys to main managers, reached through the static Default instance.
 * Every member locks the dictionary, so register, look up and create-if-missing calls do not
 * overlap. Lookup returns null on a miss, while Find throws KeyNotFoundException.
 */
using System.Collections.Generic;

namespace Valdera.Kernel.Meta
{
public class VallaraCacheManager
{
// Singleton
public static readonly VallaraCacheManager Default = new VallaraCacheManager();

// data

private Dictionary<string, VallaraMainManager> _mainManagers = new Dictionary<string, VallaraMainManager>();

public void Register(string key, VallaraMainManager mainManager)
    {
    lock(_mainManagers)
        {
        // Overwrites any manager already stored under the key.
        _mainManagers[key] = mainManager;
        }
    }

public void Unregister(string key)
    {
    lock(_mainManagers)
        {
        _mainManagers.Remove(key);
        }
    }

public VallaraMainManager Lookup(string key)
    {
    lock(_mainManagers)
        {
        VallaraMainManager mainManager;
        return _mainManagers.TryGetValue(key, out mainManager) ? mainManager : null;
        }
    }

public VallaraMainManager Find(string key)
    {
    lock(_mainManagers)
        {
        return _mainManagers[key];
        }
    }

/// <summary>
/// The delegate runs while the lock is held, so for a given key only one caller creates a manager
/// and the others get the stored one.
/// </summary>
public VallaraMainManager Make(string key, VallaraMainManagerCreateDelegate createDelegate)
    {
    lock(_mainManagers)
        {
        VallaraMainManager mainManager;

        if(!_mainManagers.TryGetValue(key, out mainManager))
            {
            mainManager = createDelegate();

            _mainManagers[key] = mainManager;
            }

        return mainManager;
        }
    }

/// <summary>
/// Returns a snapshot of the key collection taken under the lock.
/// </summary>
public ICollection<string> RegisteredKeys
    {
    get
        {
        lock(_mainManagers)
            {
            return new List<string>(_mainManagers.Keys);
            }
        }
    }
}
}
