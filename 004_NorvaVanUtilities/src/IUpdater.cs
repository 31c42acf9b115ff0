using System;

namespace NorvaVanUtilities
{
    /// <summary>
    /// The updater plug-in's contract: HPUpdater.dll implements it, and NorvaVan falls back to a
    /// dummy when the plug-in can't be loaded.
    /// </summary>
    public interface IUpdater
    {
        event EventHandler RunAnalaysisComplete;
        bool RunAnalaysis(int level);
        bool hasAnalysisRun();
        bool hasUpdates(string[] titles);
        bool Update(string[] titles);
        bool isDummy();
    }
}
