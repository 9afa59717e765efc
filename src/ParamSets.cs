using System;
using System.Collections.Generic;
using System.Linq;

namespace DRVClean
{
    /// <summary>
    /// Each Class to replace Vars.cs - contains global variable sets
    /// </summary>
    public class ParamVars
    {
        /// <summary>
        /// declares param collection integrity
        /// </summary>
        public static bool paramGood = true;

        /// <summary>
        /// initializes collection instance
        /// </summary>
        public static ParamBuilder paramBuilder = new ParamBuilder();
    }

    /// <summary>
    /// handles cmdline params
    /// </summary>
    public class ParamProcessor
    {
        /// <summary>
        /// set values of properties
        /// </summary>
        public static void ParamSetVars()
        {
            try
            {
                // Only the first registered parameter is read, so this relies on "drive" being
                // added first. If the list is empty, the index throws and drvTarget keeps its old
                // value; the error is logged, not rethrown.
                DRVars.drvTarget = ParamVars.paramBuilder.LiveData[0].returnedData;
            }
            catch (Exception e)
            {
                CoreLib.LogCOM(e.Message, "ERROR");
            }
        }

        /// <summary>
        /// defines supported collection of parameters for eventlog parsing. type and other design things can be parsed from this collection
        /// </summary>
        private static void addParamBuilderPrams(ParamBuilder inputPB)
        {
            // The inputPB argument is ignored, and this always adds to the shared
            // ParamVars.paramBuilder. Each call appends another "drive" entry, so the method
            // should run only once per process.
            ParamVars.paramBuilder.paramAdd(
                "drive",
                "Optional. The target drive. If not defined then all drives are processed.",
                false, false
                );
        }

        /// <summary>
        /// create reference object with valid parm sets, updates the parameter collection with the returned data
        /// </summary>
        public static void ParamSetOpt(string[] args)
        {
            CoreLib.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            // The parser is built on every call. Only the shared paramBuilder list persists
            // between calls.
            CMDArgParser ReferenceArgs = new CMDArgParser();

            try
            {
                addParamBuilderPrams(ParamVars.paramBuilder);

                // Parse must run after the parameters are registered, because the loop below walks
                // LiveData to pick values out of Arguments.
                ReferenceArgs.Parse(args);

                // ParamHelp ends the process, so asking for help stops the run before any cleanup
                // happens.
                if (ReferenceArgs.Arguments.ContainsKey("help"))
                {
                    ParamHelp();
                }

                if (ReferenceArgs.Arguments.ContainsKey("?"))
                {
                    ParamHelp();
                }

                // Every registered parameter gets a returnedData value. Absent flags get the
                // "FAILED" sentinel, which CheckMode and DRVController test for.
                foreach (ParamBuilder.ParamStruct PP in ParamVars.paramBuilder.LiveData)
                {
                    if (ReferenceArgs.Arguments.ContainsKey(PP.pramName))
                    {
                        // A flag given with no value has no first token, and gets the "FAILED"
                        // sentinel as if it were absent.
                        if (ReferenceArgs.Arguments[PP.pramName].FirstOrDefault() == null)
                        {
                            PP.returnedData = "FAILED";
                        }
                        else
                        {
                            // Only the first token after a flag is kept. For "-drive D E",
                            // returnedData becomes "D".
                            PP.returnedData = ReferenceArgs.Arguments[PP.pramName][0].Trim();
                        }
                    }
                    else
                    {
                        PP.returnedData = "FAILED";
                    }
                }

                // CheckMode runs only after every parameter has been filled in, so it sees the
                // complete set.
                CheckMode();
            }
            catch (Exception)
            {
            }
  
        }

        /// <summary>
        /// last ditch sort of confirmation code for instances in which the main cmdline parser comes across some of question.
        /// </summary>
        public static void CheckMode()
        {
            CoreLib.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            // A value counts as set only when it is non-empty and not the "FAILED" sentinel.
            foreach (ParamBuilder.ParamStruct PP in ParamVars.paramBuilder.LiveData)
            {
                // The non-short-circuit & evaluates both sides. That is harmless here, because
                // comparing null with != does not throw.
                if (!string.IsNullOrEmpty(PP.returnedData) & (PP.returnedData != "FAILED"))
                {
                    if (!PP.shouldBeHidden)
                    {
                        CoreLib.LogCOM(PP.pramName + ": " + PP.returnedData, "SET");
                    }
                    else
                    {
                        // Hidden parameters are logged as a fixed mask instead of their value.
                        CoreLib.LogCOM(PP.pramName + ": *************", "SET");
                    }
                }
                else
                {
                    if (PP.isrequired)
                    {
                        // paramGood is static and is never set back to true, so one failure stays
                        // in effect for the whole process.
                        ParamVars.paramGood = false;
                        CoreLib.LogCOM(PP.pramName + ": FAILED TO GET ITEM", "ERROR");
                    }
                    else
                    {
                        CoreLib.LogCOM(PP.pramName + ": FAILED TO GET ITEM, not required", "SET");
                    }
                }
            }

            if (!ParamVars.paramGood)
            {
                // Reaching help from here ends the process with exit code 0, even though a
                // required parameter is missing.
                ParamHelp();
            }
        }

        /// <summary>
        /// multi use method for displaying parameter help or issues data
        /// </summary>
        public static void ParamHelp()
        {
            CoreLib.LogCOM(" ", "RESULTX");
            CoreLib.LogCOM("no parameters available for the script. Please use:", "RESULTX");
            CoreLib.LogCOM(" ", "RESULTX");

            string pramString = AppDomain.CurrentDomain.FriendlyName + " ";

            //walk the processing collectoins to build the pram line
            foreach (ParamBuilder.ParamStruct PP in ParamVars.paramBuilder.LiveData)
            {
                // This builds a usage line such as "name.exe -drive [] ", with one "-name []"
                // entry per registered parameter.
                pramString += "-" + PP.pramName + " [] ";
            }

            CoreLib.LogCOM(pramString, "RESULTX");

            pramString = "";
            foreach (ParamBuilder.ParamStruct PP in ParamVars.paramBuilder.LiveData)
            {
                // This adds one line per parameter holding its warning text, e.g. "drive :
                // Optional. The target drive...".
                pramString += PP.pramName + " : " + PP.pramWarning + " \n";
            }

            CoreLib.LogCOM(pramString, "RESULTX");

            //kill process so that we dont continue if there are errors
            Environment.Exit(0);
        }
    }

    /// <summary>
    /// Class built on experimental method of making parameter passing more universal
    /// </summary>
    public class ParamBuilder
    {
        /// <summary>
        /// Define struct for individual data 
        /// </summary>
        public class ParamStruct
        {
            public string pramName { get; set; }
            public string pramWarning { get; set; }
            public bool isrequired { get; set; }
            public bool shouldBeHidden { get; set; }
            /// <summary>
            /// This holds the parsed value, or "FAILED" when the flag was absent.
            /// </summary>
            public string returnedData { get; set; }
        }

        /// <summary>
        /// constructor defines instance of process collection job pram list
        /// </summary>
        public ParamBuilder()
        {
            LiveData = new List<ParamStruct>();
        }
        //Single ParamStruct defined collection of objects
        public List<ParamStruct> LiveData;

        /// <summary>
        /// method for defining pramBuilder collection objects
        /// </summary>
        public void paramAdd(string pramNameNoDash,
                            string pramWarningTextOnFail,
                            bool isRequiredForRun = true,
                            bool shouldBeHiddenlikePassword = false)
        {
            // The default values mean a parameter is required and visible unless the caller says
            // otherwise.
            ParamStruct arg = new ParamStruct()
            {
                pramName = pramNameNoDash,
                pramWarning = pramWarningTextOnFail,
                isrequired = isRequiredForRun,
                shouldBeHidden = shouldBeHiddenlikePassword
            };

            // Duplicate names are not rejected, and LiveData keeps them in insertion order.
            LiveData.Add(arg);
        }
    }

    /// <summary>
    /// finds what you're looking for and returns it from cmdline
    /// </summary>
    public class CMDArgParser
    {
        public CMDArgParser() { Arguments = new Dictionary<string, string[]>(); }
        public IDictionary<string, string[]> Arguments { get; private set; }

        /// <summary>
        /// Each "-name" starts a new key and collects the tokens after it until the next dash
        /// token. For "-drive D -x", the result is drive=[D], x=[].
        /// </summary>
        public void Parse(string[] args)
        {
            string argName = "";
            var argList = new List<string>();

            foreach (string arg in args)
                if (arg.StartsWith("-"))
                {
                    // The previous flag's values are stored before the list is cleared. A repeated
                    // flag overwrites its earlier values.
                    if (argName != "") Arguments[argName] = argList.ToArray();
                    argList.Clear();
                    // Only the first dash is removed, so "--drive" is stored under the key
                    // "-drive".
                    argName = arg.Substring(1);
                }
                else if (argName == "") Arguments[arg] = new string[0];
                else argList.Add(arg);
            // This stores the last flag's values, which the loop never reaches.
            if (argName != "") Arguments[argName] = argList.ToArray();
        }

        public bool Contains(string name)
        {
            return Arguments.ContainsKey(name);
        }
    }
}
