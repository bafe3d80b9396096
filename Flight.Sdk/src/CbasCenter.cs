using System;
using System.Linq;
using System.Collections.Generic;

using Jalsavan.Sdk;
using Privotec.Cbas;
using Flight.Base;

namespace Flight.Sdk;

/// <summary>
/// 桌面集成化 标棒
/// </summary>
public class CbasCenter
{
    /// <summary>
    /// Every event is reported against this one page, so the page never tells which screen raised
    /// it.
    /// </summary>
    private const string DefaultPage = "Product.FutureTrade";

    /// <summary>
    /// CBAS统计交易类型：""/MoNiSDK/MoNiContest/SNqh/Empty
    /// </summary>
    public static string CbasTradeType { get; set; } = "";

    /// <param name="id">标棒Id</param>
    /// <param name="cbasKey">按键</param>
    /// <param name="cbasMouse">鼠标单击、双击、滚轮</param>
    /// <param name="action_name">动作 "client_id", "start_page", "hover_time",...</param>
    public static void SendCbas(int id, FKeyInput cbasKey, FMouseInput cbasMouse, params string[] action_name)
    {
        SendTypeCbas(id, cbasKey, cbasMouse, FBurying.action, action_name);
    }

    /// <summary>
    /// 模拟/模拟大赛/商品期货 统计交易类型
    /// 在CbasPoint模拟交易添加
    /// </summary>
    /// <summary>
    /// The form the settings and transfer pages call: the content (or tags) named, the mouse input
    /// left out when there is none.
    /// </summary>
    public static void SendCbas(int id, FKeyInput keyInput, FMouseInput mouseInput = FMouseInput.none, string[] content = null, string[] tags = null)
    {
        SendTypeCbas(id, keyInput, mouseInput, FBurying.action, content ?? tags ?? Array.Empty<string>());
    }

    /// <summary>
    /// The form the smart-trade view models call: no mouse input, the names after the key.
    /// </summary>
    public static void SendCbas(int id, FKeyInput keyInput, params string[] action_name)
    {
        SendTypeCbas(id, keyInput, FMouseInput.none, FBurying.action, action_name);
    }

    public static void SendTypeCbas(int id, FKeyInput cbasKey, FMouseInput cbasMouse, FBurying fBurying, params string[] type_name)
    {
        // The trade type suffix is added here so that SendCbas and direct callers both get it.
        string[] nameWithTradeType = AppendTradeTypeSuffix(type_name);
        CbasControl.SendActionAnywhere(id, DefaultPage, ToCbasKeyInput(cbasKey), ToCbasMouseInput(cbasMouse), ToCbasBurying(fBurying), null, nameWithTradeType);
    }

    /// <summary>
    /// Adds one trailing tag: "模拟" for MoNiSDK or MoNiContest, "SimNow" for SNqh. Any other
    /// non-empty type adds nothing. A null array becomes empty, so the caller never receives null.
    /// </summary>
    private static string[] AppendTradeTypeSuffix(string[] action_name)
    {
        if (CbasTradeType.Length == 0)
        {
            // With no trade type, the caller's array is returned as it is, not copied.
            return action_name ?? Array.Empty<string>();
        }

        List<string> list = (action_name ?? Array.Empty<string>()).ToList();
        if (CbasTradeType.Equals("MoNiSDK") || CbasTradeType.Equals("MoNiContest"))
        {
            list.Add("模拟");
        }
        else if (CbasTradeType.Equals("SNqh"))
        {
            list.Add("SimNow");
        }

        return list.ToArray();
    }

    /// <summary>
    /// A status event is sent as Status and a shown one as Exposure; an action, or a view that
    /// disappears, as a plain event.
    /// </summary>
    private static CbasBurying ToCbasBurying(FBurying fBurying)
    {
        return fBurying switch
        {
            FBurying.status => CbasBurying.Status,
            FBurying.show => CbasBurying.Exposure,
            _ => CbasBurying.None
        };
    }

    /// <summary>
    /// Only one modifier maps across; any other value, including none, becomes NoneKey.
    /// </summary>
    private static CbasKeyInput ToCbasKeyInput(FKeyInput cbasKey)
    {
        return cbasKey switch
        {
            FKeyInput.Ctrl => new CbasKeyInput { Ctrl_press = true },
            FKeyInput.Shift => new CbasKeyInput { Shift_press = true },
            FKeyInput.Alt => new CbasKeyInput { Alt_press = true },
            _ => CbasKeyInput.NoneKey
        };
    }

    /// <summary>
    /// Any mouse value not listed falls back to NoneMouse, so a new FMouseInput member is sent as
    /// no input until it is added here.
    /// </summary>
    private static CbasMouseInput ToCbasMouseInput(FMouseInput cbasMouse)
    {
        return cbasMouse switch
        {
            FMouseInput.click => CbasMouseInput.LeftButtonDown,
            FMouseInput.d_click => new CbasMouseInput { Left_value = CbasUserInput.double_click },
            FMouseInput.c_roll => new CbasMouseInput { Left_value = CbasUserInput.center_roll },
            FMouseInput.hover => new CbasMouseInput { Left_value = CbasUserInput.hover },
            FMouseInput.up_roll => new CbasMouseInput { Left_value = CbasUserInput.up_roll },
            FMouseInput.down_roll => new CbasMouseInput { Left_value = CbasUserInput.down_roll },
            _ => CbasMouseInput.NoneMouse
        };
    }

}
