/*
 * Shapes text through an optional shaping assembly that is loaded at run time by reflection. On
 * the first call to Shape, loadShaping searches the folders from IOHelper.fileLocations for the
 * DLL and, if it is found, loads it into a static field shared by every instance. The found or
 * not-found status is kept per instance. Shape then creates a shaping.ParagraphShaper once, finds
 * its four-argument Shape method and invokes it with the direction, font name, text and index
 * list. Shape returns false only when shaping is marked as not installed.
 */
using ibex4.constants;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.helpers;
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Reflection;

namespace ibex4.formattingobjects.inline
{

    class ShapingWrapper {


        static Assembly _shapingAssembly = null;

        /// <summary>
        /// Holds NOT_TESTED until loadShaping runs, then yes or no. This status is per instance,
        /// while the loaded assembly is static.
        /// </summary>
        EInstalled _ibexShapingInstalled = EInstalled.NOT_TESTED;

        [NonSerialized]
        private object _impl;

        [NonSerialized]
        MethodInfo _methodInfo;

        /// <summary>
        /// Lock taken around loadShaping; it is static, so all instances share it.
        /// </summary>
        static byte[] _lock = new byte[0];

        public bool Shape(
            BaseEmbeddingLevel enbeddingLevel, string fontName, StringBuilder text, ArrayList indexes) {

            if (_ibexShapingInstalled == EInstalled.NOT_TESTED) {
                lock (_lock) {
                    loadShaping();
                }
            }

            if (_ibexShapingInstalled == EInstalled.no) {
                return false;
            }

            // Reflection setup runs once per instance, and a failure logs and marks shaping as not
            // installed.
            if (_impl == null) {

                try {
                    Version version = _shapingAssembly.GetName().Version;
                    bool throw_exception_on_error = true;
                    // The type is looked up with throwOnError and ignoreCase both true, so a
                    // missing type goes to the catch below.
                    Type dotNetTestType = _shapingAssembly.GetType(
                        "shaping.ParagraphShaper", throw_exception_on_error, true);

                    Type[] types = new Type[] { };
                    var constructor = dotNetTestType.GetConstructor(types);

                    object[] myParamsObjectsArray = new object[] { };
                    _impl = constructor.Invoke(myParamsObjectsArray);

                    Type[] param_types = new Type[]
                    {
                        typeof(string),
                        typeof(string),
                        typeof(StringBuilder),
                        typeof(ArrayList)
                    };

                    _methodInfo = _impl.GetType().GetMethod("Shape", param_types);

                } catch (Exception e) {
                    Logger.getLogger().warning(e.GetType().Name +
                        " finding method implementation in IbexShaping, shaping will be disabled", e);
                    _ibexShapingInstalled = EInstalled.no;
                }
            }

            // Reaching this point without a method, including after a failed setup above, marks
            // shaping off and throws; later calls then return false at the earlier check.
            if (_methodInfo == null) {
                _ibexShapingInstalled = EInstalled.no;
                throw new Exception("Cannot locate Shape() method in IbexShaping, shaping will be disabled");
            }

            if (_methodInfo != null) {
                try {
                    string level_string = "LTR";
                    // Direction is passed as a string: RIGHT_TO_LEFT gives "RTL" and any other
                    // level gives "LTR".
                    if (enbeddingLevel == BaseEmbeddingLevel.RIGHT_TO_LEFT) {
                        level_string = "RTL";
                    }

                    ArrayList newIndexes = new ArrayList();
                    foreach (object temp_index in indexes) {
                        newIndexes.Add(temp_index);
                    }

                    object[] arguments = new object[] {
                        level_string,
                        fontName,
                        text,
                        indexes};

                    // Exceptions from the shaper itself are logged, and the method still returns
                    // true.
                    _methodInfo.Invoke(_impl, arguments);
                } catch (Exception e) {

                    Logger.getLogger().warning(e.GetType().Name +
                        " executing method implementation in IbexShaping" +
                        ", shaping will be disabled", e);

                }
            }

            return true;
        }



        void loadShaping() {
            string DLLNAME = "ibexshaping40-64.dll";

            Logger.getLogger().info("DLLNAME =" + DLLNAME);

            Logger.getLogger().info("some characters require shaping, trying to dynamically load " + DLLNAME);

            // Every return below, except a successful load, leaves this value in place.
            _ibexShapingInstalled = EInstalled.no; // assume it's not present until found

            ExtendedList<object> hall_of_fame = IOHelper.fileLocations();

            string found_path = null;

            if (hall_of_fame != null) {
                // Folders are checked in order and the first one holding the DLL wins; an
                // exception for one folder just moves on to the next.
                foreach (string assembly_folder_path in hall_of_fame) {
                    try {
                        string folder = assembly_folder_path;

                        string file = folder + "\\" + DLLNAME;

                        Logger.getLogger().info("looking for optional " + DLLNAME + " in " + folder);

                        if (File.Exists(file)) {
                            Logger.getLogger().info("found file " + file);
                            found_path = file;
                            break;
                        }
                    } catch {
                        // ignore, it's ok, the file just isn't there.
                    }
                }
            }


            if (found_path == null) {
                Logger.getLogger().info("Failed to load optional " + DLLNAME + " assembly");
                return;
            }


            try {
                // Any load failure is only logged, which leaves the status at no.
                _shapingAssembly = Assembly.LoadFrom(found_path);
                _ibexShapingInstalled = EInstalled.yes;
                Logger.getLogger().info("Loaded optional shaping assemblies ok");

            } catch (System.IO.FileNotFoundException fexp) {
                Logger.getLogger().info("Failed to load optional assembly from " + found_path +
                    " [" + fexp.Message + "]");

            } catch (Exception fexp) {
                Logger.getLogger().info("Failed to load optional assembly from " + found_path +
                    " [" + fexp.Message + "]");
            }
        }

    }

}
