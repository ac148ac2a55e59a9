/*
 * Checks the app's PAD XML file on two hosts and merges the problems it finds into the caller's
 * dictionary. CheckValidityOfPadFiles normalizes its inputs and then calls GetPadProblems once per
 * host. Each call downloads the file and checks, in order, that it is XML, that it links to a
 * usable application or site URL, that its version matches, and that it lists every language
 * AbFlexTrans knows. Every problem key contains the host name, so the two hosts' entries never
 * share a key.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AbCommons.Collections;
using AbCommons.Internet;
using AbCommons.Tests;
using AbFlexTrans;

namespace Mp3CutterTests.NunitTests
{
    public class UnitTestHelper : UnitTestHelperBase
    {
        public static void CheckValidityOfPadFiles(ref Dictionary<string, string> Problems, string version, string year, string myAppName, AbFlexTrans.AbFlexTrans abflextrans)
        {
            // An empty year becomes null, so the version check below can pass only on the version
            // itself.
            if (string.IsNullOrEmpty(year))
                year = null;

            // Without a translation object, a fresh AbFlexTrans supplies the list of languages to
            // look for.
            if (abflextrans == null)
                abflextrans = new AbFlexTrans.AbFlexTrans();

            if (string.IsNullOrEmpty(myAppName) || string.IsNullOrEmpty(version))
                throw new ApplicationException("Please make sure that at least the variables 'myAppName' and 'version' at the beginning of this UnitTest are properly configured");

            DictionaryHelper<string, string>.Merge(GetPadProblems("vendor.example", year, abflextrans, myAppName, version), ref Problems);
            DictionaryHelper<string, string>.Merge(GetPadProblems("vendor-mirror.example", year, abflextrans, myAppName, version), ref Problems);
        }

        private static Dictionary<string, string> GetPadProblems(string hostUrl, string year, AbFlexTrans.AbFlexTrans abflextrans, string myAppName, string version)
        {
            var problems = new Dictionary<string, string>();
            bool appInfoUrlInvalid = false;
            bool siteUrlInvalid = false;

            string padUrl = "https://" + hostUrl + "/pad/" + myAppName.ToLower() + ".xml";
            string padContent = InternetTools.DownloadURL(padUrl);

            // Empty content, or text that does not begin with an XML declaration after its leading
            // whitespace, counts as no PAD. The method then returns that single problem and checks
            // nothing else.
            if (string.IsNullOrEmpty(padContent) || !padContent.TrimStart().StartsWith("<?xml"))
            {
                problems.Add("No PAD at " + hostUrl, "Make sure you have a padfile under " + padUrl + " or that your UnitTest looks for the right place.");
                return problems;
            }

            try
            {
                var doc = new XmlDocument();
                // Clearing the resolver keeps LoadXml from fetching external DTDs or entities
                // named in the downloaded text.
                doc.XmlResolver = null;
                doc.LoadXml(padContent);

                //the application info url is preferred, the site url is the fallback
                XmlNodeList appInfoNodes = doc.GetElementsByTagName("Application_Info_URL");
                // Only the first Application_Info_URL element is checked. A missing or empty
                // element, or one that IsValidUrl rejects, marks the URL invalid.
                if (appInfoNodes.Count >= 1)
                {
                    string appInfoUrl = appInfoNodes[0].InnerText;
                    if (string.IsNullOrEmpty(appInfoUrl) || !InternetTools.IsValidUrl(appInfoUrl))
                        appInfoUrlInvalid = true;
                }
                else
                {
                    appInfoUrlInvalid = true;
                }

                XmlNodeList siteNodes = doc.GetElementsByTagName("Site_Site_URL");
                // The site URL is examined only when the application info URL failed, so a problem
                // is reported only when both are unusable.
                if (appInfoUrlInvalid)
                {
                    if (siteNodes.Count > 0)
                    {
                        string siteUrl = siteNodes[0].InnerText;
                        if (string.IsNullOrEmpty(siteUrl) || !InternetTools.IsValidUrl(siteUrl))
                            siteUrlInvalid = true;
                    }
                    else
                    {
                        siteUrlInvalid = true;
                    }
                }

                if (siteUrlInvalid)
                {
                    problems.Add("Website references in " + hostUrl + " not valid URLs",
                                 "Make sure your PAD under " + padUrl + " has a valid URL mentioned in the Element 'Site_Site_URL' or 'Application_Info_URL', like https://www." + hostUrl + "/" + myAppName.ToLower() + ".php");
                }

                // A missing Program_Version or Program_Language element makes this read throw into
                // the catch below, which records one generic problem.
                string padVersion = doc.GetElementsByTagName("Program_Version")[0].InnerText;
                // Passes when the text equals the version or the year exactly. With version "3.0",
                // a PAD that says "3.0.0" is reported.
                if (padVersion != version && padVersion != year)
                {
                    problems.Add(hostUrl + ": Version doesn't match Pad-Version", "Neither Version '" + version + "', nor Year '" + year + "' match PAD-Version '" + padVersion + "'");
                }

                XmlNode languageNode = doc.GetElementsByTagName("Program_Language")[0];
                if (!string.IsNullOrEmpty(languageNode.InnerText))
                {
                    // Language names are lowercased, split on commas and trimmed, so
                    // "English, German" gives "german" without a leading space.
                    var padLanguages = new List<string>(Array.ConvertAll(languageNode.InnerText.ToLower().Split(','), s => s.Trim()));

                    foreach (LanguageInfo language in abflextrans.AllLanguages)
                    {
                        bool found = false;

                        //cut off suffixes like " [de]"
                        string languageName = language.LanguageName.ToLower();
                        // Remove(bracketIndex - 1) also drops the space before the bracket. In
                        // "deutsch [de]" the '[' sits at index 8, so Remove(7) leaves "deutsch". A
                        // bracket at index 0 is kept.
                        int bracketIndex = languageName.IndexOf('[');
                        if (bracketIndex >= 1)
                            languageName = languageName.Remove(bracketIndex - 1);

                        foreach (string padLanguage in padLanguages)
                        {
                            // This is a substring test, so "english" in the PAD covers a name like
                            // "english (uk)". An empty PAD entry, such as one left by a trailing
                            // comma, matches every language.
                            if (languageName.Contains(padLanguage))
                                found = true;
                        }

                        if (!found)
                        {
                            // Each missing language adds its own key. If two languages share a
                            // LanguageName, the repeated key makes Add throw into the catch.
                            problems.Add(hostUrl + ":" + language.LanguageName + " not in PAD file", language.LanguageName + " should be mentioned in Element Program_Language of PAD file located at " + padUrl);
                        }
                    }
                }
                else
                {
                    problems.Add(hostUrl + ": No languages in PAD file", "There should be " + abflextrans.AllLanguages.Count + " languages in PAD file under " + padUrl);
                }
            }
            catch (Exception)
            {
                // Problems added before the exception stay in the result alongside this entry.
                problems.Add(hostUrl + ": Exception reading PAD", "Make sure you have a valid padfile under " + padUrl + " or that your UnitTest works correctly.");
            }

            return problems;
        }
    }
}
