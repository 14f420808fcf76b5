/*
 * Turns one story data record into an argument array. After base Init, it reads "command" and
 * "param1" through "param6" into args, with command at index 0 and paramN at index N. The
 * parameterless constructor leaves args null until Init is called.
 */
using UnityEngine;

/// <summary>
/// ストーリーデータからセリフのデータを抽出
/// </summary>
internal class story_data : DataBase {
    public object[] args { get; private set; }

    public story_data(object obj) : base(obj) { }
    public story_data () { }

    public override void Init(object obj)
    {
        base.Init(obj);

        var command = getValue<object>("command");
        var param1  = getValue<object>("param1");
        var param2  = getValue<object>("param2");
        var param3  = getValue<object>("param3");
        var param4  = getValue<object>("param4");
        var param5  = getValue<object>("param5");
        var param6  = getValue<object>("param6");
        args = new object[] { command, param1, param2, param3, param4, param5, param6 };
    }
}
