/*
 * Wraps Unity PlayerPrefs with generic save and read calls. Save<T> and GetValue<T> test the
 * runtime type of the value or default and route it to a typed private method. Int, bool and float
 * use PlayerPrefs' own typed calls, while string, double and long are stored as text.
 * GetCurrenLevelKey keeps a key shared or ties it to the active scene, and each save writes
 * PlayerPrefs to disk at once.
 */
using System;
using UnityEngine;
using LitJson;
using UnityEngine.SceneManagement;

namespace RenveVel
{
    public class LocalPlayPrefs : Singleton<LocalPlayPrefs>
    {

        public LocalPlayPrefs()
        {
            // Lets LitJson fill long fields from JSON numbers that it reads as int.
            JsonMapper.RegisterImporter<int, long>(input => (long)input);
        }

        /// <summary>
        /// 保存对应key的value，在需要时调用，不需要频繁调用
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Save<T>(String key, T value, bool isCommonData = true)
        {
            var endValue = (object)value;
            // Convert.ToInt32 turns a bool into 1 or 0, which matches the == 1 test in
            // GetBooleanValue.
            if (endValue is Int32 || endValue is Boolean)
            {
                Save(key, Convert.ToInt32(endValue), isCommonData);
                return;
            }

            if (endValue is Single)
            {
                Save(key, Convert.ToSingle(endValue), isCommonData);
                return;
            }
            if (endValue is String)
            {
                Save(key, Convert.ToString(endValue), isCommonData);
                return;
            }
            // PlayerPrefs has no double or long setter and a float would lose digits, so these are
            // stored as text; for example, 3.5 becomes "3.5".
            if (endValue is Double)
            {
                Save(key, Convert.ToString(endValue), isCommonData);
                return;
            }

            // Values of any other type fall through and are not stored.
            if (endValue is Int64)
            {
                Save(key, Convert.ToString(endValue), isCommonData);
                return;
            }

        }

        /// <summary>
        /// 获取key对应的value，会存储，如果对应key不存在，则返回default
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        public T GetValue<T>(String key, T defaultValue, bool isCommonData = true)
        {
            var endValue = (object)defaultValue;
            // Types are tested in order; a null default, such as a null string, matches none of
            // them and is returned without reading storage.
            if (endValue is Int32)
            {
                return (T)GetIntValue(key, Convert.ToInt32(endValue), isCommonData);
            }
            if (endValue is Boolean)
            {
                return (T)GetBooleanValue(key, Convert.ToInt32(endValue), isCommonData);
            }

            if (endValue is Single)
            {
                return (T)GetFloatValue(key, Convert.ToSingle(endValue), isCommonData);
            }

            if (endValue is String)
            {
                return (T)GetStringValue(key, Convert.ToString(endValue), isCommonData);
            }
            if (endValue is Double)
            {
                // Reads the text back and parses it; the default goes in as text, so a missing key
                // parses back to the default.
                return (T)(object)Convert.ToDouble(GetStringValue(key, Convert.ToString(endValue), isCommonData));
            }

            if (endValue is Int64)
            {
                return (T)(object)Convert.ToInt64(GetStringValue(key, Convert.ToString(endValue), isCommonData));
            }
            // Types not handled above return the default without touching PlayerPrefs.
            return defaultValue;
        }

        /// <summary>
        /// 获取对应存储的key值
        /// </summary>
        string GetCurrenLevelKey(String key, bool isCommonData)
        {
            if (isCommonData)
                return key;

            // Example: key "best" with isCommonData false, in a scene named "Level2", becomes
            // "best_Level2".
            string currentLevelName = SceneManager.GetActiveScene().name;

            return string.Format("{0}_{1}", key, currentLevelName);
        }

        //保存接口
        void Save(String key, Int32 value, bool isCommonData)
        {
            PlayerPrefs.SetInt(GetCurrenLevelKey(key, isCommonData), value);
            // Writes to disk on every save.
            PlayerPrefs.Save();
        }

        void Save(String key, Single value, bool isCommonData)
        {
            PlayerPrefs.SetFloat(GetCurrenLevelKey(key, isCommonData), value);
            PlayerPrefs.Save();
        }

        void Save(String key, String value, bool isCommonData)
        {
            PlayerPrefs.SetString(GetCurrenLevelKey(key, isCommonData), value);
            PlayerPrefs.Save();
        }
        //获取接口
        object GetIntValue(String key, Int32 nDefaultValue, bool isCommonData)
        {
            return PlayerPrefs.GetInt(GetCurrenLevelKey(key, isCommonData), nDefaultValue);
        }

        object GetFloatValue(String key, Single fDefaultValue, bool isCommonData)
        {
            return PlayerPrefs.GetFloat(GetCurrenLevelKey(key, isCommonData), fDefaultValue);
        }

        object GetStringValue(String key, String strDefaultValue, bool isCommonData)
        {
            return PlayerPrefs.GetString(GetCurrenLevelKey(key, isCommonData), strDefaultValue);
        }
        object GetBooleanValue(String key, Int32 defaultValue, bool isCommonData)
        {
            int value = PlayerPrefs.GetInt(GetCurrenLevelKey(key, isCommonData), defaultValue);
            // Any stored value other than 1 reads as false.
            return value == 1;
        }

    }
}
