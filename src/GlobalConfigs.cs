using Godot;
using System;
using System.Text;

public class GlobalConfigs : Node
{
    /// <summary>
    /// 当前音频配置
    /// </summary>
    public bool AudioEnabled = true;

    /// <summary>
    /// 当前选择的关卡ID index
    /// </summary>
    public int SelectLevelIndex = -1;

    /// <summary>
    /// 最大提醒次数
    /// </summary>
    private const int MAX_ALERT_COUNT = 10;

    /// <summary>
    /// 已使用提醒次数
    /// </summary>
    public int AlertUsageCount = 0;

    /// <summary>
    /// ConfigFile的加解密Key
    /// </summary>
    private static byte[] configKey = Encoding.ASCII.GetBytes("CONFIG_FILE_KEY_PLACEHOLDER_0000");

    /// <summary>
    /// 游戏配置文件存放路径
    /// </summary>
    private static string configPath = "user://game.cfg";

    /// <summary>
    /// 记录文件的加解密Key
    /// </summary>
    private static byte[] recordKey = Encoding.ASCII.GetBytes("RECORD_FILE_KEY_PLACEHOLDER_0000");

    /// <summary>
    /// 记录游戏进度以及道具数量的文件存放路径
    /// </summary>
    private static string recordPath = "user://record.cfg";

    /// <summary>
    /// Settings store, using section "global" and key "audioEnabled".
    /// </summary>
    private ConfigFile _configFile;

    /// <summary>
    /// Progress store. Section "Alert" key "Usage" holds the hint count. Section "LevelState" holds
    /// one key per finished level, named "C" plus the level number, for example "C3" = "True".
    /// </summary>
    private ConfigFile _recordFile;

    public override void _Ready()
    {
        _configFile = new ConfigFile();
        // Any load error other than a missing file keeps the defaults and writes nothing.
        Error err = _configFile.LoadEncrypted(configPath, configKey);
        if (err == Error.Ok)
        {
            // The stored text is compared with "True", so a missing key defaults to enabled and
            // any other text reads as disabled.
            AudioEnabled = _configFile.GetValue("global", "audioEnabled", "True").Equals("True");
        }
        else if (err == Error.FileNotFound)
        {
            // 文件不存在就新建一个
            _configFile.SetValue("global", "audioEnabled", AudioEnabled.ToString());
            // On first run, writes the current default so the file exists for later loads.
            _configFile.SaveEncrypted(configPath, configKey);
        }


        _recordFile = new ConfigFile();
        err = _recordFile.LoadEncrypted(recordPath, recordKey);
        // A read failure other than a missing file leaves the store empty in memory and the file
        // on disk untouched.
        if (err != Error.Ok)
        {
            if (err == Error.FileNotFound)
            {
                //记录进度文件不存在，则新建一个
                _recordFile.SaveEncrypted(recordPath, recordKey);
            }
        }
    }

    /// <summary>
    /// 设置音频开关
    /// </summary>
    public void SaveConfigFile()
    {
        _configFile.SetValue("global", "audioEnabled", AudioEnabled.ToString());
        _configFile.SaveEncrypted(configPath, configKey);
    }

    /// <summary>
    /// 是否可以使用提醒
    /// </summary>
    /// <returns></returns>
    public bool CanUseAlert()
    {
        bool ret = false;
        // Reads the count as text, using "0" when absent. A stored "9" gives 9 < 10 and returns
        // true; "10" returns false.
        var usage = _recordFile.GetValue("Alert", "Usage", "0").ToString().ToInt();
        if (usage < MAX_ALERT_COUNT)
        {
            ret = true;
        }

        return ret;
    }

    /// <summary>
    /// 使用提醒
    /// </summary>
    public void UseAlert()
    {
        // Read, add one and write back; no cap is applied here, and the page checks CanUseAlert
        // before offering a hint.
        var usage = _recordFile.GetValue("Alert", "Usage", "0").ToString().ToInt();
        usage += 1;
        _recordFile.SetValue("Alert", "Usage", usage.ToString());
        _recordFile.SaveEncrypted(recordPath, recordKey);
    }

    /// <summary>
    /// 获取游戏已通关的列表
    /// </summary>
    /// <returns></returns>
    public Godot.Collections.Array<int> GetCompleteLevels()
    {
        Godot.Collections.Array<int> ret = new Godot.Collections.Array<int>();
        if (_recordFile != null)
        {
            if (_recordFile.HasSection("LevelState"))
            {
                // Only the key names matter, not their values. For "C12", the text after the first
                // 'C' is "12", which adds level 12.
                string[] keys = _recordFile.GetSectionKeys("LevelState");
                if (keys != null && keys.Length > 0)
                {
                    foreach (string key in keys)
                    {
                        if (key.StartsWith("C"))
                        {
                            char levelFlag = 'C';
                            int flagIndex = key.IndexOf(levelFlag);
                            string levelNumStr = key.Substring(flagIndex + 1);
                            try
                            {
                                int levelNum = levelNumStr.ToInt();
                                ret.Add(levelNum);
                            }
                            catch (FormatException)
                            {
                                // ignored
                            }
                        }
                    }
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// 通过当前关卡
    /// </summary>
    /// <param name="levelNum"></param>
    public void CompleteLevel(int levelNum)
    {
        if (_recordFile != null)
        {
            // Writes only while the stored value is "False", which includes an absent key, so a
            // level already recorded causes no further save.
            var cur = _recordFile.GetValue("LevelState", "C" + levelNum.ToString(), "False").ToString();
            if (cur == "False")
            {
                _recordFile.SetValue("LevelState", "C" + levelNum.ToString(), "True");

                _recordFile.SaveEncrypted(recordPath, recordKey);
            }
        }
    }

    /// <summary>
    /// 判断目标关卡是否已经通关
    /// </summary>
    /// <param name="levelNum"></param>
    /// <returns></returns>
    public bool IsCompleteLevel(int levelNum)
    {
        bool ret = false;
        // Negative numbers, such as the -1 default of SelectLevelIndex, return false without
        // reading the store.
        if (levelNum > -1)
        {
            if (_recordFile != null)
            {
                var cur = _recordFile.GetValue("LevelState", "C" + levelNum.ToString(), "False").ToString();
                ret = "True".Equals(cur);
            }
        }

        return ret;
    }
}
