namespace Flight.TradeCore
{
    /// <summary>
    /// Every number here is a field code on the wire to the trading back end, so it must match the
    /// back end's numbering exactly. Renaming a constant is harmless, but changing a value silently
    /// breaks every request or reply that uses it. These are const, so the compiler copies the
    /// values into every caller; after changing one, rebuild every assembly that references this
    /// class.
    /// </summary>
    public class FunctionCode
    {
        /// <summary>
        /// Listed without a label. Use it by name and do not infer its meaning from the
        /// abbreviation.
        /// </summary>
        public const int FID_BCZJYE = 501;
        public const int FID_ZJMM = 714;

        /// <summary>
        /// 错误码
        /// </summary>
        public const int FID_CODE = 507;

        /// <summary>
        /// 错误信息
        /// </summary>
        public const int FID_MESSAGE = 508;

        /// <summary>
        /// 币种
        /// </summary>
        public const int FID_BZ = 511;

        /// <summary>
        /// 成本价格
        /// </summary>
        public const int FID_CBJS = 515;

        /// <summary>
        /// 成交编号
        /// </summary>
        public const int FID_CJBH = 522;

        /// <summary>
        /// 成交金额
        /// </summary>
        public const int FID_CJJE = 524;

        /// <summary>
        /// 成交价格
        /// </summary>
        public const int FID_CJJG = 525;

        /// <summary>
        /// 成交日期
        /// </summary>
        public const int FID_CJRQ = 526;

        /// <summary>
        /// 成交时间
        /// </summary>
        public const int FID_CJSJ = 527;

        /// <summary>
        /// 成交数量
        /// </summary>
        public const int FID_CJSL = 528;

        /// <summary>
        /// Declaration order carries no meaning. Values mostly rise through the file, but many
        /// codes further down are smaller than their neighbours, so search by value before adding a
        /// code.
        /// </summary>
        public const int FID_DH = 532;

        public const int FID_DTB = 549;

        public const int FID_DZ = 550;

        public const int FID_EMAIL = 552;

        /// <summary>
        /// 币种
        /// </summary>
        public const int FID_EN_BZ = 553;

        /// <summary>
        /// 营业部
        /// </summary>
        public const int FID_EN_YYB = 557;

        /// <summary>
        /// 发送营业部
        /// </summary>
        public const int FID_FSYYB = 569;

        /// <summary>
        /// 服务项目
        /// </summary>
        public const int FID_FWXM = 570;

        /// <summary>
        /// 股东号
        /// </summary>
        public const int FID_GDH = 571;

        /// <summary>
        /// 股东属性
        /// </summary>
        public const int FID_GDSX = 574;

        /// <summary>
        /// 国籍代码
        /// </summary>
        public const int FID_GJDM = 576;

        /// <summary>
        /// 网关IP地址
        /// </summary>
        public const int FID_IBM = 582;

        /// <summary>
        /// 居间人
        /// </summary>
        public const int FID_JJR = 583;

        /// <summary>
        /// 控盘机号
        /// </summary>
        public const int FID_JKP = 587;

        /// <summary>
        /// 交收日期
        /// </summary>
        public const int FID_JSRQ = 590;

        /// <summary>
        /// 交易范围
        /// </summary>
        public const int FID_JYFW = 593;

        /// <summary>
        /// 交易检查项
        /// </summary>
        public const int FID_JYJW = 594;

        /// <summary>
        /// 交易密码
        /// </summary>
        public const int FID_JYMM = 598;

        /// <summary>
        /// 交易所
        /// </summary>
        public const int FID_JYS = 599;

        /// <summary>
        /// 开仓日期
        /// </summary>
        public const int FID_KCRQ = 603;

        /// <summary>
        /// 客户号
        /// </summary>
        public const int FID_KHH = 605;

        /// <summary>
        /// 客户级别
        /// </summary>
        public const int FID_KHJB = 606;

        /// <summary>
        /// Several codes in this stretch have no label. Their meaning comes only from how the back
        /// end and the callers use them.
        /// </summary>
        public const int FID_KHJL = 607;

        /// <summary>
        /// 开户类别
        /// </summary>
        public const int FID_KHLB = 608;

        /// <summary>
        /// 客户全称
        /// </summary>
        public const int FID_KHQC = 609;

        public const int FID_KHQZ = 610;

        /// <summary>
        /// 客户日期
        /// </summary>
        public const int FID_KHRQ = 611;

        /// <summary>
        /// 客户属性
        /// </summary>
        public const int FID_KHSX = 612;

        /// <summary>
        /// 客户姓名
        /// </summary>
        public const int FID_KHXM = 613;

        /// <summary>
        /// 客户状态
        /// </summary>
        public const int FID_KHZT = 614;

        /// <summary>
        /// 可取资金
        /// </summary>
        public const int FID_KQZJ = 617;

        /// <summary>
        /// 开始日期
        /// </summary>
        public const int FID_KSRQ = 618;

        /// <summary>
        /// 可用资金
        /// </summary>
        public const int FID_KYZJ = 619;

        /// <summary>
        /// 业务类别
        /// </summary>
        public const int FID_LX = 621;

        /// <summary>
        /// 买出数量
        /// </summary>
        public const int FID_MCSL = 628;

        /// <summary>
        /// 密码
        /// </summary>
        public const int FID_MM = 631;

        /// <summary>
        /// 买入数量
        /// </summary>
        public const int FID_MRSL = 638;

        /// <summary>
        /// 新密码
        /// </summary>
        public const int FID_NEWMM = 640;

        /// <summary>
        /// 节点号
        /// </summary>
        public const int FID_NODE = 641;

        /// <summary>
        /// 备注
        /// </summary>
        public const int FID_NOTE = 642;

        /// <summary>
        /// 凭证号
        /// </summary>
        public const int FID_PZH = 645;

        /// <summary>
        /// 上次资金
        /// </summary>
        public const int FID_QSZJ = 647;

        /// <summary>
        /// 日期
        /// </summary>
        public const int FID_RQ = 651;

        /// <summary>
        /// 日终资金余额
        /// </summary>
        public const int FID_RZJE = 652;

        /// <summary>
        /// 手续类别
        /// </summary>
        public const int FID_SXLB = 665;

        /// <summary>
        /// Unlabelled code. It sits between 665 and 677 and follows the ascending run.
        /// </summary>
        public const int FID_SZGF = 667;

        /// <summary>
        /// 用户代码
        /// </summary>
        public const int FID_USERID = 677;
        /// <summary>
        /// 委托方式
        /// </summary>
        public const int FID_WTFS = 680;
        /// <summary>
        /// 委托号
        /// </summary>
        public const int FID_WTH = 681;
        /// <summary>
        /// 委托类别
        /// </summary>
        public const int FID_WTLB = 683;
        /// <summary>
        /// 委托数量
        /// </summary>
        public const int FID_WTSL = 684;
        /// <summary>
        /// 委托属性
        /// </summary>
        public const int FID_WTSX = 686;
        /// <summary>
        /// 委托信息
        /// </summary>
        public const int FID_WTXX = 687;
        /// <summary>
        /// Codes 688 and 689 sit next to each other in the ascending run but have no label.
        /// </summary>
        public const int FID_XHRQ = 688;
        public const int FID_XLDM = 689;
        /// <summary>
        /// 席位代码
        /// </summary>
        public const int FID_XWDM = 691;
        /// <summary>
        /// 银行代码
        /// </summary>
        public const int FID_YHDM = 692;
        /// <summary>
        /// 银行帐号
        /// </summary>
        public const int FID_YHZH = 693;
        /// <summary>
        /// 业务科目
        /// </summary>
        public const int FID_YWKM = 694;
        /// <summary>
        /// 业务类别
        /// </summary>
        public const int FID_YWLB = 695;
        /// <summary>
        /// 营业部
        /// </summary>
        public const int FID_YYB = 697;
        /// <summary>
        /// 邮政编码
        /// </summary>
        public const int FID_YZBM = 702;
        /// <summary>
        /// Codes 703 and 706 alternate with the labelled low-price and high-price codes 704 and
        /// 707, but only the names link them.
        /// </summary>
        public const int FID_ZDBJ = 703;
        /// <summary>
        /// 最低价
        /// </summary>
        public const int FID_ZDJ = 704;
        public const int FID_ZGBJ = 706;
        /// <summary>
        /// 最高价
        /// </summary>
        public const int FID_ZGJ = 707;
        /// <summary>
        /// 币种余额
        /// </summary>
        public const int FID_ZHYE = 709;
        /// <summary>
        /// 客户状态
        /// </summary>
        public const int FID_ZHZT = 710;
        /// <summary>
        /// 证件编号
        /// </summary>
        public const int FID_ZJBH = 711;
        /// <summary>
        /// 证件类别
        /// </summary>
        public const int FID_ZJLB = 713;
        /// <summary>
        /// 资金余额
        /// </summary>
        public const int FID_ZJYE = 715;
        /// <summary>
        /// 资金帐号
        /// </summary>
        public const int FID_ZJZH = 716;
        /// <summary>
        /// 证券代码
        /// </summary>
        public const int FID_ZQDM = 719;
        /// <summary>
        /// 证券类别
        /// </summary>
        public const int FID_ZQLB = 720;
        /// <summary>
        /// 证券类别名称
        /// </summary>
        public const int FID_ZQLBMC = 721;
        /// <summary>
        /// 证券名称
        /// </summary>
        public const int FID_ZQMC = 722;
        /// <summary>
        /// 证券数量
        /// </summary>
        public const int FID_ZQSL = 724;
        public const int FID_ZSP = 726;
        /// <summary>
        /// 状态
        /// </summary>
        public const int FID_ZT = 727;
        public const int FID_ZTB = 728;
        /// <summary>
        /// 最新价
        /// </summary>
        public const int FID_ZXJ = 729;
        /// <summary>
        /// 摘要
        /// </summary>
        public const int FID_ZY = 730;
        public const int FID_ZYDM = 731;
        /// <summary>
        /// 总金额
        /// </summary>
        public const int FID_ZZJE = 733;
        /// <summary>
        /// 密码类别
        /// </summary>
        public const int FID_MMLB = 735;
        /// <summary>
        /// Unlabelled code, kept in the ascending run between 735 and 750.
        /// </summary>
        public const int FID_LOGICAL = 739;
        /// <summary>
        /// 委托时间
        /// </summary>
        public const int FID_WTSJ = 750;
        /// <summary>
        /// 申报时间
        /// </summary>
        public const int FID_SBSJ = 751;
        /// <summary>
        /// 申报结果
        /// </summary>
        public const int FID_SBJG = 753;
        /// <summary>
        /// 撤销标志
        /// </summary>
        public const int FID_CXBZ = 755;
        /// <summary>
        /// Codes 757 to 763 are unlabelled and near-consecutive. Their neighbours do not fix their
        /// meaning.
        /// </summary>
        public const int FID_JCCL = 757;
        public const int FID_FDYK = 761;
        public const int FID_ROWCOUNT = 762;
        public const int FID_BROWINDEX = 763;
        /// <summary>
        /// 开户代码
        /// </summary>
        public const int FID_KHK = 780;
        public const int FID_JMLX = 781;

        /// <summary>
        /// Unlabelled code between 781 and 794.
        /// </summary>
        public const int FID_ENDWTH = 792;

        /// <summary>
        ///  账户姓名
        /// </summary>

        public const int FID_ZHXM = 794;

        /// <summary>
        /// 结算帐号
        /// </summary>
        public const int FID_JSZH = 795;

        /// <summary>
        /// 传真
        /// </summary>
        public const int FID_FAX = 796;
        /// <summary>
        /// 流水号
        /// </summary>
        public const int FID_LSH = 797;
        /// <summary>
        /// Unlabelled code. The blank lines after it separate no group and mark no reserved range.
        /// </summary>
        public const int FID_SFZH = 798;       




        /// <summary>
        /// 实入余额
        /// </summary>
        public const int FID_SRYE = 803;

        /// <summary>
        /// Unlabelled code between 803 and 812.
        /// </summary>
        public const int FID_WJSJE = 805;

        /// <summary>
        /// 登记日期
        /// </summary>
        public const int FID_DJRQ = 812;

        public const int FID_ZJSJ = 813;


        /// <summary>
        /// 次数级别
        /// </summary>
        public const int FID_CSJB = 816;

        /// <summary>
        /// 机构说明
        /// </summary>
        public const int FID_JGSM = 830;

        /// <summary>
        /// 撤销指定
        /// </summary>
        public const int FID_CZZD = 831;

        /// <summary>
        /// 机构编码
        /// </summary>
        public const int FID_JGBM = 832;

        /// <summary>
        /// The buy-side pair 842/843 and the sell-side pair 850/851 are gapped, so codes in between
        /// may be defined elsewhere in the back end. Check before adding one here.
        /// </summary>
        public const int FID_MRJG1 = 842;

        public const int FID_MRSL1 = 843;


        public const int FID_MCJG1 = 850;

        public const int FID_MCSL1 = 851;


        /// <summary>
        /// 姓名
        /// </summary>
        public const int FID_JJRXM = 859;

        /// <summary>
        /// 结算类型
        /// </summary>
        public const int FID_JSLX = 861;

        /// <summary>
        /// 会签序号
        /// </summary>
        public const int FID_HBXH = 862;

        /// <summary>
        /// 证券市值
        /// </summary>
        public const int FID_ZQSZ = 869;

        /// <summary>
        /// 处理结果
        /// </summary>
        public const int FID_CLJG = 880;




        /// <summary>
        /// 864 is placed after 880. Placement does not sort the codes.
        /// </summary>
        public const int FID_WTGY = 864;
        //发送时间
        public const int FID_FSSJ = 865;
        //撤单数量
        public const int FID_CDSL = 886;

        /// <summary>
        /// Unlabelled code between 886 and 895.
        /// </summary>
        public const int FID_BH = 889;

        //申请金额
        public const int FID_SRJE = 895;
        //发生金额
        public const int FID_FCJE = 896;

        //操作标志
        public const int FID_CZBZ = 897;

        //用户密码校验
        public const int FID_YHMMXY = 907;

        //用户名称
        public const int FID_YHMC = 908;

        //会办类别
        public const int FID_HBLB = 909;

        //用户密码
        public const int FID_YHMM = 910;

        //指示步骤
        public const int FID_ZZBS = 911;
        //申请号
        public const int FID_SQH = 912;
        //用户流水号
        public const int FID_YHLSH = 913;

        //余额更新时间
        public const int FID_YEGXSJ = 918;

        //密码摘要
        public const int FID_MMMY = 920;

        /// <summary>
        /// Unlabelled code between 920 and 923.
        /// </summary>
        public const int FID_FJXX = 922;

        //用户处理结果
        public const int FID_YHCLJG = 923;

        //原申请号
        public const int FID_YSQH = 926;

        /// <summary>
        /// Codes 929, 933, 935 and 957 near here carry no label.
        /// </summary>
        public const int FID_ZHLB = 929;

        public const int FID_LY = 933;

        //委托号
        public const int FID_WDH = 934;

        public const int FID_QD1 = 935;

        public const int FID_FHBZ = 957;
        //标的数量(权证的最小单位，比如5份权证，表示标的证券行权的数量)
        public const int FID_BDSL = 958;


        //汇总方式
        public const int FID_HZFS = 959;

        /// <summary>
        /// 980 and 983 are unlabelled and sit on either side of the labelled 981.
        /// </summary>
        public const int FID_CCCB = 980;
        //标的日期
        public const int FID_BDRQ = 981;
        public const int FID_XZSJ = 983;

        //费用
        public const int FID_FY = 1007;


        //交易状态
        public const int FID_JYZT = 1008;

        //省份代码
        public const int FID_PROVINCEID = 1010;


        //城市代码
        public const int FID_CITYID = 1012;

        /// <summary>
        /// 1025 is placed before 1019 and 1021. The order here is not numeric.
        /// </summary>
        public const int FID_EN_FJBZ = 1025;

        /// <summary>
        /// 1045 is also out of numeric order with its neighbours.
        /// </summary>
        public const int FID_SECTION = 1045;

        //业务类别
        public const int FID_EN_YWLB = 1019;

        public const int FID_WBDM = 1021;

        public const int FID_JSJG = 1027;

        /// <summary>
        /// Unlabelled codes 1060 and 1075.
        /// </summary>
        public const int FID_ZHDM = 1060;
        public const int FID_SYZCJE = 1075;

        ///<summary>
        /// 发送价格利率报价
        /// </summary>
        public const int FID_FSJE_LCBJ = 1100;


        /// <summary>
        /// Unlabelled code between 1100 and 1137. Also note that 1159 is placed before 1138.
        /// </summary>
        public const int FID_KSFW = 1107;

        //清算标志
        public const int FID_QSBZ = 1137;


        //外部账号
        public const int FID_WBZH = 1159;
        //投资金额
        public const int FID_TZJE = 1138;
        /// <summary>
        /// 1160 and 1163 are unlabelled and sit next to the labelled external-account codes 1159,
        /// 1161 and 1162.
        /// </summary>
        public const int FID_WBJGDM = 1160;

        //外部可用余额
        public const int FID_WBKYYE = 1161;

        //外部累计总计
        public const int FID_WBLJZJ = 1162;

        public const int FID_WBDJJE = 1163;

        //原委托申请号
        public const int FID_YWSQH = 1171;

        //审核节点编码
        public const int FID_SHNODE = 1172;

        //审核说明
        public const int FID_SHSM = 1173;
        //持仓均价
        public const int FID_CCJJ = 1209;
        //历史盈亏
        public const int FID_LJYK = 1210;

        //比例
        public const int FID_BL = 1212;
        /// <summary>
        /// Unlabelled codes 1214 and 1216.
        /// </summary>
        public const int FID_FJBZ = 1214;

        public const int FID_SORTTYPE = 1216;
        //时间
        public const int FID_TIME = 1219;


        /// <summary>
        /// Unlabelled codes 1234 and 1236 come before the labelled 1240.
        /// </summary>
        public const int FID_SXF = 1234;

        public const int FID_CQDJ = 1236;
        //到期日期
        public const int FID_DQRQ = 1240;


        /// <summary>
        /// Unlabelled codes 1257, 1261 and 1312.
        /// </summary>
        public const int FID_JGDM = 1257;
        public const int FID_ZCDH = 1261;


        public const int FID_JSFL = 1312;

        //类型
        public const int FID_TYPE = 1332;
        //控制码
        public const int FID_CS2 = 1336;


        /// <summary>
        /// 可预售数量
        /// </summary>
        public const int FID_KYSL = 1460;
        /// <summary>
        /// 当日冻结
        /// </summary>
        public const int FID_DRDJ = 1461;
        /// <summary>
        /// 批处理流水号
        /// </summary>
        public const int FID_PCLSH = 1490;
        /// <summary>
        /// 1568 and 1569 are consecutive, followed by 1575. None has a label.
        /// </summary>
        public const int FID_XQFS = 1568;
        public const int FID_XQJG = 1569;
        public const int FID_ZDPCBZ = 1575;

        //审核归属
        public const int FID_SHGY = 1631;

        //账户名称
        public const int FID_ZHMC = 1638;

        /// <summary>
        /// Unlabelled code 1681, next to the labelled 1682.
        /// </summary>
        public const int FID_DDLX = 1681;

        //指数价格
        public const int FID_ZSJG = 1682;

        //公司代码
        public const int FID_GSDM = 1703;

        /// <summary>
        /// 1711 and 1715 are unlabelled and sit among the labelled 1714 to 1722 run.
        /// </summary>
        public const int FID_JSFS = 1711;

        //交易所保证金
        public const int FID_JYSBZJ = 1714;

        public const int FID_KCDW = 1715;

        //交易所编码
        public const int FID_JYBM = 1716;

        //投资类别
        public const int FID_TZLB = 1717;

        //开平标志
        public const int FID_KPBZ = 1718;
        //保证金
        public const int FID_BZJ = 1720;

        //交易手续费
        public const int FID_JYSSXF = 1721;

        //合约数量
        public const int FID_JGSL = 1722;
        //发行价
        public const int FID_FXL = 1724;
        //折发行价
        public const int FID_ZFXL = 1725;

        /// <summary>
        /// Unlabelled codes 1727 and 1734 sit among the labelled 1732, 1733 and 1735.
        /// </summary>
        public const int FID_PCYK = 1727;

        //折扣费用
        public const int FID_ZKFY = 1732;
        //返回金额
        public const int FID_FHJE = 1733;

        public const int FID_CJJJ = 1734;
        //冻结保证金
        public const int FID_DJBZJ = 1735;

        /// <summary>
        /// Unlabelled codes 1740 and 1746.
        /// </summary>
        public const int FID_CCSL = 1740;

        public const int FID_BRSXF = 1746;

        /// <summary>
        /// 取票原因
        /// </summary>
        public const int FID_QPYY = 1751;

        /// <summary>
        /// Codes 1752 to 1758 are mostly unlabelled. Only 1756 is labelled.
        /// </summary>
        public const int FID_MSDW = 1752;

        public const int FID_PCDW = 1754;

        public const int FID_SJWTSX = 1755;

        /// <summary>
        /// 止盈止损类型
        /// </summary>
        public const int FID_ZDTB = 1756;
        public const int FID_ZDFD = 1757;

        public const int FID_SBDW = 1758;

        ///<summary>
        /// 发送保证金比例
        /// </summary>
        public const int FID_BZJ_BL = 1759;

        /// <summary>
        /// 1760 pairs with 1759 only by the _BL/_DW suffix in the names. The same naming pattern
        /// holds for 1764/1765 and 1770/1771.
        /// </summary>
        public const int FID_BZJ_DW = 1760;

        ///  发送品种交易手续费比例
        /// </summary>
        public const int FID_PJSXF_BL = 1764;
        /// <summary>
        /// Partner of 1764 by the _DW suffix.
        /// </summary>
        public const int FID_PJSXF_DW = 1765;

        ///<summary>
        /// 交割手续费比例
        /// </summary>
        public const int FID_JGSXF_BL = 1770;
        /// <summary>
        /// Partner of 1770 by the _DW suffix.
        /// </summary>
        public const int FID_JGSXF_DW = 1771;



        /// <summary>
        /// 浮动持仓盈亏
        /// </summary>
        public const int FID_FDCCYK = 1773;

        /// <summary>
        /// 当日持仓盈亏
        /// </summary>
        public const int FID_DSCCYK = 1774;

        /// <summary>
        /// 浮动平仓盈亏
        /// </summary>
        public const int FID_FDPCYK = 1775;

        /// <summary>
        /// 当日平仓盈亏
        /// </summary>
        public const int FID_DSPCYK = 1776;

        //文字
        public const int FID_TEXT = 1777;

        //开户权益
        public const int FID_KHQY = 1779;


        /// <summary>
        /// 斩仓价格
        /// </summary>
        public const int FID_CFJG = 1800;


        /// <summary>
        /// 1784 and 1783 are placed after 1800, in reverse order.
        /// </summary>
        public const int FID_FXJB = 1784;

        public const int FID_PDFX = 1783;


        /// <summary>
        /// The FL1 to FL5 codes are consecutive, 1785 to 1789. A sixth would collide with 1790,
        /// which is already used.
        /// </summary>
        public const int FID_FL1 = 1785;

        public const int FID_FL2 = 1786;

        public const int FID_FL3 = 1787;

        public const int FID_FL4 = 1788;

        public const int FID_FL5 = 1789;

        /// <summary>
        /// Unlabelled code 1790, directly after the FL run.
        /// </summary>
        public const int FID_ZJBZJ = 1790;



        /// <summary>
        /// 1792 and 1793 are unlabelled and precede the labelled 1794.
        /// </summary>
        public const int FID_QDSCCYK = 1792;

        public const int FID_QDSPCYK = 1793;

        /// <summary>
        /// 交割保证金
        /// </summary>
        public const int FID_JCBZJ = 1794;


        /// <summary>
        /// Codes 1805 to 1808 are consecutive and unlabelled, ahead of the labelled 1809.
        /// </summary>
        public const int FID_JXSD = 1805;

        public const int FID_ZCCL = 1806;

        public const int FID_CCL = 1807;

        public const int FID_JSP = 1808;

        /// <summary>
        /// 结算价
        /// </summary>
        public const int FID_JSJ = 1809;

        /// <summary>
        /// Codes 1796 to 1799 form an up/down pair set. They are placed after 1809, out of numeric
        /// order.
        /// </summary>
        public const int FID_UP_CFJC = 1796;

        public const int FID_UP_WTJC = 1797;

        public const int FID_DN_CFJC = 1798;

        public const int FID_DN_WTJC = 1799;

        /// <summary>
        /// 940, 745 and 742 are far below their neighbours. Their position here says nothing about
        /// grouping.
        /// </summary>
        public const int FID_BL1 = 940;

        public const int FID_QKCS = 745;

        public const int FID_CKCS = 742;

        /// <summary>
        /// Codes 1829, 1830, 1833 and 1836 carry no label.
        /// </summary>
        public const int FID_QRRQ = 1829;

        public const int FID_QRSJ = 1830;

        public const int FID_CBY = 1833;

        public const int FID_YXRQ = 1836;

        /// <summary>
        /// 委托类别
        /// </summary>
        public const int FID_WTDLB = 1842;


        /// <summary>
        /// 交易所
        /// </summary>
        public const int FID_JYS2 = 1847;

        /// <summary>
        /// 交易编码
        /// </summary>
        public const int FID_JYBM2 = 1848;

        /// <summary>
        /// 委托类别
        /// </summary>
        public const int FID_WTLB2 = 1849;

        /// <summary>
        ///开平仓标志
        /// </summary>
        public const int FID_KPBZ2 = 1850;

        /// <summary>
        ///投资类别
        /// </summary>
        public const int FID_TZLB2 = 1851;
        /// <summary>
        /// Codes 1853 to 1861 form a consecutive run of unlabelled codes, with 1863 and 1864
        /// following.
        /// </summary>
        public const int FID_ZDGQ = 1853;
        public const int FID_CPFLAG = 1854;
        public const int FID_PCZXBH = 1855;
        public const int FID_CJSX = 1856;
        public const int FID_CJLLX = 1857;
        public const int FID_ZXCJL = 1858;
        public const int FID_ZHWTH = 1859;
        public const int FID_ZKYSL = 1860;
        public const int FID_JKYSL = 1861;

        public const int FID_XWJC = 1863;
        public const int FID_XWLB = 1864;

        /// <summary>
        /// Unlabelled code 1873.
        /// </summary>
        public const int FID_HYLX = 1873;

        /// <summary>
        /// Codes 2561 to 3085 are a separate high band. None of the codes from here to 3085 has a
        /// label.
        /// </summary>
        public const int FID_BJBZ = 2561;
        public const int FID_HL = 2564;
        public const int FID_ZCJE = 2569;
        public const int FID_ZRJE = 2570;
        public const int FID_ZYYE = 2571;
        public const int FID_KJYJE = 2572;
        public const int FID_FZMC = 3031;
        public const int FID_IBY = 3082;
        public const int FID_BYDZ1 = 3085;

        /// <summary>
        /// 发送数量
        /// </summary>
        public const int FID_FSSL = 3549;
        /// <summary>
        /// 7107 belongs to the 7100 band together with 7113, 7125, 7147 and 7153.
        /// </summary>
        public const int FID_WTRQ = 7107;

        /// <summary>
        /// 申报标志
        /// </summary>
        public const int FID_SBBZ = 7113;

        /// <summary>
        /// Unlabelled code 7125 in the 7100 band.
        /// </summary>
        public const int FID_HYDM = 7125;

        /// <summary>
        /// 确认标志
        /// </summary>
        public const int FID_QRBZ = 7147;

        /// <summary>
        /// 柜台类别
        /// </summary>
        public const int FID_LB = 7153;
        /// <summary>
        /// 9001, 9020, 9061 and 9066 carry no label.
        /// </summary>
        public const int FID_ID = 9001;

        public const int FID_FLAG = 9020;

        public const int FID_FSRQ = 9061;
        public const int FID_CPXX = 9066;
        /// <summary>
        /// 期权代码
        /// </summary>
        public const int FID_QQDM = 9100;
        /// <summary>
        /// 期权名称
        /// </summary>
        public const int FID_QQMC = 9101;
        /// <summary>
        /// Unlabelled code 9102, after the labelled 9100 and 9101.
        /// </summary>
        public const int FID_ZXJGJJ = 9102;
        /// <summary>
        /// 强制结算方式
        /// </summary>
        public const int FID_QLJSF = 9123;
        /// <summary>
        /// 行权单位
        /// </summary>
        public const int FID_XQDW = 9128;
        /// <summary>
        /// 保证金比例1
        /// </summary>
        public const int FID_BZJ_BL1 = 9129;
        /// <summary>
        /// 保证金比例2
        /// </summary>
        public const int FID_BZJ_BL2 = 9130;
        //强制行权价格
        public const int FID_QLJSR = 9125;
        //强制行权仓位
        public const int FID_QLJFC = 9126;


        /// <summary>
        /// 975 to 979 are placed out of order near the end. 975 to 977 are numbered 1 to 3.
        /// </summary>
        public const int FID_GJBM1 = 975;
        public const int FID_GJBM2 = 976;
        public const int FID_GJBM3 = 977;
        public const int FID_GJMC = 978;
        public const int FID_EGJMC = 979;
        //交易主单独用来返回交易员的，带返回的字符串需要用Json再序列化
        public const int FID_TJJYR = 949;

        /// <summary>
        /// 开仓手续费比例
        /// </summary>
        public const int FID_KCSXF_BL = 1821;
        /// <summary>
        /// 开仓手续费单位
        /// </summary>
        public const int FID_KCSXF_DW = 1822;

        /// <summary>
        /// 平仓手续费比例
        /// </summary>
        public const int FID_PCSXF_BL = 1823;
        /// <summary>
        /// 平仓手续费单位
        /// </summary>
        public const int FID_PCSXF_DW = 1824;

        /// <summary>
        /// 1826 to 1835 are placed out of order and unlabelled. 1827 is declared before 1826, and
        /// 1835 before 1834.
        /// </summary>
        public const int FID_JGFS_CF = 1827;
        public const int FID_SJWTBZ_ZY = 1826;
        public const int FID_MDLSH = 1835;
        public const int FID_CFSL = 1834;
        /// <summary>
        /// 519 and 533 belong with the low 500s at the top of the class but are declared here.
        /// </summary>
        public const int FID_CDTIME = 519;
        public const int FID_DJLB = 533;

        /// <summary>
        /// 交割类型
        /// </summary>
        public const int FID_JGLX = 1846;

        /// <summary>
        /// 委托价格
        /// </summary>
        public const int FID_WTJG = 682;


        /// <summary>
        /// 委托价格，由于精度问题FID_WTJG会出问题，新增一个字段
        /// </summary>
        public const int FID_WTJG2 = 1418;


        ///委托数量FID_WTSL会出问题，新增一个字段
        /// </summary>
        public const int FID_WTSL2 = 1439;

        /// <summary>
        /// 查询类型
        /// </summary>
        public const int FID_CSLX =3054;

        /// <summary>
        /// 配置文件,实际返回的不是文件，是压缩后的字符串
        /// </summary>
        public const int FID_FILENAME = 1201;

        /// <summary>
        /// 币种余额
        /// </summary>
        public const int FID_BCYE = 915;

        /// <summary>
        /// 对应LUA文件的Lua版本文件
        /// </summary>
        public const int FID_VERSION = 3072;


        /// <summary>
        /// Unlabelled code 1938.
        /// </summary>
        public const int FID_DYYFLAG = 1938;
        /// <summary>
        /// The 10300 to 10311 band groups the client-audit fields. 10300 itself carries no label.
        /// </summary>
        public const int FID_CTCJ_ZDCJXX = 10300;

        /// <summary>
        /// 662 belongs with the low 600s but is declared here.
        /// </summary>
        public const int FID_SM = 662;


        /// <summary>
        /// 客户版本号
        /// </summary>
        public const int FID_CTCJ_MYBB = 10301;

        /// <summary>
        /// 异常标识
        /// </summary>
        public const int FID_CTCJ_YCBS = 10302;

        /// <summary>
        /// 客户端ID
        /// </summary>
        public const int FID_CTCJ_KHDID = 10303;

        /// <summary>
        /// 加密ID
        /// </summary>
        public const int FID_CTCJ_ZJID = 10304;

        /// <summary>
        /// 客户端登录IP
        /// </summary>
        public const int FID_CTCJ_KHDDLIP = 10305;

        /// <summary>
        /// 客户端登录时间
        /// </summary>
        public const int FID_CTCJ_KHDDLSJ = 10306;

        /// <summary>
        /// 路径描述
        /// </summary>
        public const int FID_CTCJ_LJMS = 10307;

        /// <summary>
        /// 设备UUID
        /// </summary>
        public const int FID_CTCJ_SQM = 10308;

        /// <summary>
        /// 客户端使用端口
        /// </summary>
        public const int FID_CTCJ_PORT = 10309;

        /// <summary>
        /// 动态令牌使用端口
        /// </summary>
        public const int FID_CTCJ_DLPORT = 10310;

        /// <summary>
        /// 客户端信息类型
        /// </summary>
        public const int FID_CTCJ_MYGY = 10311;
        /// <summary>
        /// 1029 and 1030 are consecutive and unlabelled. They are declared last, out of numeric
        /// order.
        /// </summary>
        public const int FID_CWDM = 1029;
        public const int FID_CWSM = 1030;
    }
}
