// Stand-in for HP Support Assistant's update library (HP.SupportAssistant), holding only what the
// updater plug-in calls. It works on a catalogue of the updates available per title: a JSON object
// from each title to its updates, e.g. {"NorvaVan": [{"UpdateId": "NV-1.1"}]}, in the file that the
// environment variable UPDATE_CATALOGUE names; with no such file there are no updates. An analysis
// reads the catalogue in the background, GetUpdatesList lists what the last analysis found for the
// titles, and applying an update takes it out of the catalogue. The arguments the plug-in passes as
// null and the analysis level change nothing here.
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace HP.SupportAssistant
{
    public class HPSAUpdate
    {
        public string UpdateId { get; set; }
    }

    public class AppUpdates
    {
        private const string CatalogueVariable = "UPDATE_CATALOGUE";

        private Task analysis;
        private Dictionary<string, List<HPSAUpdate>> found = new Dictionary<string, List<HPSAUpdate>>();

        public bool RunAnalysis(object options, int level)
        {
            if (IsAnalysisRunning())
            {
                return false;
            }
            analysis = Task.Run(() => { found = ReadCatalogue(); });
            return true;
        }

        public bool IsAnalysisRunning()
        {
            return analysis != null && !analysis.IsCompleted;
        }

        public List<HPSAUpdate> GetUpdatesList(string[] titles, object options)
        {
            var updates = new List<HPSAUpdate>();
            foreach (string title in titles)
            {
                List<HPSAUpdate> titleUpdates;
                if (found.TryGetValue(title, out titleUpdates))
                {
                    updates.AddRange(titleUpdates);
                }
            }
            return updates;
        }

        /// <summary>
        /// Takes the updates out of the catalogue; true when every one of them was there.
        /// </summary>
        public bool ApplyUpdates(string[] updateIds)
        {
            var catalogue = ReadCatalogue();
            var applied = new HashSet<string>();
            foreach (var titleUpdates in catalogue.Values)
            {
                foreach (var update in titleUpdates.Where(u => updateIds.Contains(u.UpdateId)))
                {
                    applied.Add(update.UpdateId);
                }
                titleUpdates.RemoveAll(u => applied.Contains(u.UpdateId));
            }
            if (applied.Count > 0)
            {
                File.WriteAllText(CataloguePath(), JsonConvert.SerializeObject(catalogue, Formatting.Indented));
                foreach (var titleUpdates in found.Values)
                {
                    titleUpdates.RemoveAll(u => applied.Contains(u.UpdateId));
                }
            }
            return updateIds.All(applied.Contains);
        }

        private static string CataloguePath()
        {
            return Environment.GetEnvironmentVariable(CatalogueVariable);
        }

        private static Dictionary<string, List<HPSAUpdate>> ReadCatalogue()
        {
            string path = CataloguePath();
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return new Dictionary<string, List<HPSAUpdate>>();
            }
            return JsonConvert.DeserializeObject<Dictionary<string, List<HPSAUpdate>>>(File.ReadAllText(path))
                ?? new Dictionary<string, List<HPSAUpdate>>();
        }
    }
}
