namespace Privotec.Interface
{
    /// <summary>
    /// 配置问卷时保存的用户部分
    /// </summary>
    public interface ISaveSetAble
    {
        //保存用户选择问卷内容
        void QuetionSave();
    }
}
