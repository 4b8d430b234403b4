/*
 * Downloads localization settings from a server property and keeps a CSV copy in persistent
 * storage. The file is rebuilt only when the server version is newer than the locally saved one or
 * the file is missing, and it is loaded either way. Each row holds a key followed by the texts of
 * the enabled languages only.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System.IO;
using System.Text;
using UnityEngine;

namespace Game.Backend.DataModels
{
    public class LocalizationData
    {
        private string localizationPath;
        private bool[] enabledLocalizations;

        public void Refresh()
        {
            // The path is set here, so LoadLocalization works only after Refresh has run.
            localizationPath = Application.persistentDataPath + "/Localization.csv";

            new GetPropertyRequest()
            .SetPropertyShortCode("LOCALIZATION")
            .Send(response =>
                  {
                      if (!response.HasErrors)
                      {
                          enabledLocalizations = response.Property.GetBooleanList("EnabledLocalizations").ToArray();

                          var newVersion = System.Convert.ToInt32(response.Property.BaseData["Version"]);

                          if (newVersion > LocalSaveData.LocalData.LocalizationVersion || !File.Exists(localizationPath))
                          {
                              StringBuilder sb = new StringBuilder();

                              GSData langs = response.Property.GetGSData("Localization");

                              foreach (var key in langs.BaseData)
                              {
                                  sb.Append(key.Key + ",");

                                  var text = langs.GetStringList(key.Key);

                                  // enabledLocalizations must have an entry for every text column.
                                  // E.g. flags [true, false, true] and texts [A, B, C] give the
                                  // row "key,A,C".
                                  for (int i = 0; i < text.Count; i++)
                                  {
                                      if (enabledLocalizations[i])
                                      {
                                          sb.Append(text[i]);
                                      }

                                      if (i == text.Count - 1)
                                      {
                                          // A disabled last language leaves the comma before it.
                                          if (!enabledLocalizations[i])
                                          {
                                              sb.Length--;
                                          }
                                          sb.Append("\n");

                                          break;
                                      }
                                      else if (enabledLocalizations[i])
                                      {
                                          // Commas are added only after enabled texts, so disabled
                                          // columns leave no empty field.
                                          sb.Append(",");
                                      }
                                  }
                              }

                              File.WriteAllText(localizationPath, sb.ToString());

                              // The version is recorded after the write, so a failed write keeps
                              // the old version and the next Refresh rebuilds the file.
                              LocalSaveData.LocalData.LocalizationVersion = newVersion;
                          }

                          // Runs on every successful response, whether or not the file was
                          // rewritten; on error nothing is loaded.
                          LoadLocalization();
                      }
                  });
        }

        private void LoadLocalization()
        {
            Localization.LoadCSV(File.ReadAllBytes(localizationPath), false);
        }
    }
}
