/*
 * Holds the numeric result codes of server replies as int constants. The comments above each group
 * sort them into bands by their leading digits: 2001xx general, 2010xx account, 2020xx room,
 * 2030xx matching and 2040xx in-game. Mail, items, quiz, ranking, tasks, funds, packs, payment,
 * chat, battle pass, red packets, CP, guild, month card, rank tier, team and ranked play follow,
 * then 400000 and 5000xx PHP codes and 6000000-range codes. ERR_Success is the only constant equal
 * to zero. Nothing here has state or behaviour, so callers just compare an int they receive, such
 * as IResponse.Error, against these names.
 */
namespace ETModel
{
    /// <summary>
    /// Every member is const, so the C# compiler copies each value into the code that reads it.
    /// Changing a number here has no effect on an assembly already built against it, such as a
    /// separately compiled hot-fix library, until that assembly is rebuilt.
    /// </summary>
    public static class ErrorCode
    {
        //200101: 通用错误
        public const int ERR_Success = 0;
        /// <summary>
        /// The general band ends at 200107 here, and the account band does not start until 201001,
        /// so 200108 and up are free.
        /// </summary>
        public const int ERR_OperatorCancel = 200101;
        public const int ERR_GameNetError = 200102;        //游戏网络错误
        public const int ERR_NotFindActorByType = 200103; // 找不到对应ActorId
        public const int ERR_CommonInternalError = 200103; //请求处理失败
        public const int ERR_LoadDynamicData = 200104;    //加载动态表数据出错
        /// <summary>
        /// Names in this class mix the ERR_ and Err_ prefixes. C# is case-sensitive, so a reference
        /// must use the exact casing shown, though both spellings name plain int constants of the
        /// same kind.
        /// </summary>
        public const int Err_ConfigNotExist = 200105;
        public const int ERR_InvalidParameter = 200106; // 无效参数
        public const int ERR_IllegalOperation = 200107; // 非法操作

        //201001: 账户相关错误
        public const int ERR_AccountOrPasswordError = 201001; // 账户或者密码错误 
        /// <summary>
        /// Account codes step by one from 201001 to 201027, except that no constant takes 201008,
        /// so ERR_LoginTimeout at 201009 follows ERR_CreateRoleDuplicate at 201007 directly.
        /// </summary>
        public const int ERR_RepeatLogin = 201002; // 重复登录
        public const int ERR_NotLoginRealm = 201003; // 没有登录Realm
        public const int ERR_NotFindRole = 201004; // 找不Role存档
        public const int ERR_CreateRoleError = 201005; // Realm创建角色失败
        public const int ERR_CreateLogUnitError = 201006; // 游戏服创建LogUnit失败
        public const int ERR_CreateRoleDuplicate = 201007; // Realm创建角色重复
        public const int ERR_LoginTimeout = 201009; // 登录超时
        public const int ERR_RefreshKey = 201010; // 刷新Key错误
        public const int ERR_InvalidName = 201011; //非法昵称
        public const int ERR_UserIdError = 201012; //无效的角色名称
        public const int ERR_AlreadyBinding = 201013; //正在绑定中
        public const int ERR_DeviceIdCantEmpty = 201014; //device_id为空
        public const int ERR_NoLoginInfo = 201015; //没有登录信息
        public const int ERR_ClinetVerToLow = 201016; //客户端版本无效
        public const int ERR_OneClinetVerToLow = 201017; //客户端版本过低
        public const int ERR_OneRoleOffline = 201018; //玩家处于断线中
        public const int ERR_ClientProtocolVersion = 201019; //客户端协议不匹配
        public const int ERR_OneRoleSitStatus = 201020; //玩家当前未落座
        public const int ERR_OneRoleIsNotReady = 201021; //玩家当前未准备
        public const int ERR_OneRoleO2oNotOnline = 201022; //O2O玩家未在线
        public const int ERR_OneRoleLoadPhpData = 201023; //某玩家从php获取数据失败
        public const int ERR_UserNotOnline = 201024; //账户没有在线
        public const int ERR_TokenExpire = 201025; //token已经过期
        public const int ERR_ForbidAccount = 201026; //被禁用账号
        /// <summary>
        /// At 201027 this is the highest account code; the next free one is 201028.
        /// </summary>
        public const int ERR_LoadDbData = 201027;

        //202001 ~ 202999: 房间相关错误
        public const int ERR_RoomConfigIncorrect = 202001; // 配置有误
        /// <summary>
        /// Room codes step by one from 202001 through 202079; the last four room entries leave that
        /// pattern for seven-digit values.
        /// </summary>
        public const int ERR_RoomLevelToHigh = 202002; // 房间等级太高
        public const int ERR_RoomLevelTooLow = 202003; // 房间等级太低
        public const int ERR_RoomAlreadyInRoom = 202004; // 已经加入其他房间
        public const int ERR_RoomNotFind = 202005; // 找不到房间
        public const int ERR_NotInRoom = 202006; // 您没有加入房间
        public const int ERR_RoomDissolveAllPlayerLeaveRoom = 202007; // 房间解散所有人都离开房间
        public const int ERR_RoomGamingCantQuit = 202008; // 游戏中不能退出房间
        public const int ERR_RoomNotFull = 202009; // 房间没有坐满
        public const int ERR_RoomNotAllPlayerReady = 202010; // 选手没有全部准备
        public const int ERR_RoomNotInSeat = 202011; // 玩家没有落座
        public const int ERR_RoomAlreadyInSeat = 202012; // 已经为玩家落座
        public const int ERR_RoomSeatNotEmpty = 202013; // 要落座的玩家已经有座位了
        public const int ERR_RoomAlreayGaming = 202014; // 要准备的玩家已经在游戏中了不需要再次准备
        public const int ERR_RoomCantKickYourself = 202015; // 不能把自己踢出房间
        public const int ERR_RoomSeatIsEmpty = 202016; // 座位空
        public const int ERR_RoomGamingPlayerCanTalk = 202017; // 游戏玩家不能聊天
        public const int ERR_RoomTalkCooldown = 202018; // 聊天冷却中
        public const int ERR_RoomPartOfPlayerCantJoin = 202019; // 作为玩家的用户无法加入房间
        public const int ERR_RoomDupNotOpen = 202020; // 无解锁的副本
        public const int ERR_RoomNotSkin = 202021; // 无法解锁皮肤
        public const int ERR_RoomPlayerNotJudge = 202022; // 裁判不在房间内
        public const int ERR_RoomNotGaming = 202023; // 房间未在游戏中
        public const int ERR_RoomAlReadyGameEnd = 202024; // 房间未在游戏中
        public const int ERR_RoomPlayerNotJudgeOrMaster = 202025; // 没有游戏控制权
        public const int ERR_RoomAlReadyPause = 202026; // 游戏已经是暂停状态
        public const int ERR_RoomWaitToResume = 202027; // 游戏请求继续游戏中，请等待其他人同意  
        public const int ERR_RoomConditionErr = 202028; // 条件检查未通过  
        public const int ERR_RoomNotMaster = 202029; // UID不是房主，不让复原
        public const int ERR_RoomO2OPlayerCannotMasterCannot = 202030; // 一起玩房间的参赛者不能操作房间
        public const int ERR_RoomHasO2OPlayerCanNotCloseO2ORoom = 202031; // 不能关闭一起玩房间，有人在，等一会，或者通知他们离开
        public const int ERR_RoomMasterCloseO2ORoom = 202032; // 房主关闭一起玩房间
        public const int ERR_RoomAlreadyEnterStoreRoom = 202033; // 以前进入了商店房间，然后又在商店房间里面进入了别的房间
        public const int ERR_RoomPasswordError = 202034; // 房间密码错误
        public const int ERR_RoomConfigNotFound = 202035; // 房间配置没有找到
        public const int ERR_RoomLoopDupEnded = 202036; // 已经掉线或者离开房间的玩家冲关结束
        public const int ERR_PopularityRoomTypeError = 202037; // 无效的房间玩法
        public const int ERR_PopularityRoomLevelLimit = 202038; // 是新手房，新手不让创建
        public const int ERR_IsPopularityRoom = 202039; // 是新手房间，加入新手房不允许
        public const int ERR_PopularityRoomDupError = 202040; // 玩法类型匹配检查
        public const int ERR_PopularityRoomTitleTooLong = 202041; // 房间标题太长
        public const int ERR_PopularityRoomTagError = 202042; // 房间标签错误
        public const int ERR_RoomGiftIdError = 202043; // 房间礼物道具ID错误
        public const int ERR_IsNotPopularityRoom = 202044; // 不是推荐房间
        public const int ERR_IsNotOnlineRoom = 202045; // 不是多人游戏
        public const int ERR_PopularityRoomCanNotSitDown = 202046; // 无法加入新手房，信用分不够
        public const int ERR_JudgeNotInRoom = 202047; // 裁判不在房间，功能失败
        public const int ERR_RoomGamingCannotToWatch = 202048; // 游戏中不让直接进房间观战，有其他办法
        public const int ERR_MasterOfflineTimeoutYouAreNewMaster = 202049; // 房主离线超时，你是新的房主啦
        public const int ERR_RoomWaitDissolve = 202050; // 可以等待房间解散了
        public const int ERR_RoomGameReadyToStart = 202051; // 游戏准备开始啦
        public const int ERR_RoomJudeIsInRoom = 202052; // 裁判已在房间，无需加入
        public const int ERR_MasterOutYouAreNewMaster = 202053; // 房主离开房间
        public const int ERR_MasterLeaveSeatYouAreNewMaster = 202054; // 房主离开房间了，你是房主啦
        public const int ERR_MasterYouAreNewMaster = 202055; // 房主离开房间了，你是房主啦
        public const int ERR_IsOnlineGame = 202056; // 已经出现多人游戏
        public const int ERR_LogoutAfterGame = 202057;
        public const int ERR_SitReadyInQuickChangeRoom = 202058; // 快速换房归房能快速准备
        public const int ERR_UpgradeRoomNotSitDown = 202059; // 快速换房，升级房（新手房）没有位置入座，屏蔽，请用快速加入
        public const int ERR_QuickChangeRoomInOfflineRoom = 202060; // 掉在推荐房间上线，要离开房间上线了
        public const int ERR_SelfInExchangeSeat = 202061; // 自己正在交换座位
        public const int ERR_TargetInExchangeSeat = 202062; // 对方正在交换座位
        public const int ERR_TargetIsOfflinePlayer = 202063; // 对方掉线了
        public const int ERR_GamingCannotExchangeSeat = 202064; // 游戏中不能换座位
        public const int ERR_SelfReadyCannotExchangeSeat = 202065; // 准备不能换座位
        public const int ERR_TargetReadyCannotExchangeSeat = 202066; // 被交换方准备不能换座位
        public const int ERR_TargetNotInSeat = 202067; // 对方不在座位上
        public const int ERR_TargetAlreadyRefuse = 202068; // 对方已经拒绝
        public const int ERR_InviteToSeatInCD = 202069; // 邀请入座在CD中
        public const int ERR_PlayerLeaveSeat = 202070; // 玩家离开座位
        public const int ERR_PlayerLeaveRoom = 202071; // 玩家离开房间
        public const int ERR_InMasterBlockList = 202072; // 玩家在房主的黑名单里面
        public const int ERR_PopularityRoomCreditScoreLimit = 202073; // 新手房信用分不足
        public const int ERR_RoomDifferentGuildCanNotSitDown = 202074; //房间有其他公会成员，无法加入
        public const int ERR_CannotGotoSeat = 202075; //无法直接落座，请先加入观战
        public const int ERR_CannotGotoWatch = 202076; //无法直接观战，请先入座
        public const int ERR_PeakGameFinish = 202077; //巅峰赛已结束
        public const int ERR_QualifyingCannotStart = 202078; //当前房间不是多人游戏，无法开启一起玩房间入口
        public const int ERR_QualifyingCannotQuite = 202079; //当前房间不是多人游戏，无法离开当前一起玩房间比赛
        /// <summary>
        /// 2020801 to 2020804 have seven digits, so a numeric test for 202001–202999 excludes them
        /// even though they sit with the room codes. For example, integer division by 1000 gives
        /// 2020 for 2020801 but 202 for 202034.
        /// </summary>
        public const int ERR_RoomCannotKick = 2020801; // 房间类型不允许被踢出（新人环境、商店等非普通房间）
        public const int ERR_RoomJudgeAccountNotEnter = 2020802; // 管理账号不能进入玩家房间
        public const int ERR_RoomPeakGameJudeIsInRoom = 2020803; //裁判已经在房间
        public const int ERR_RoomPauseRoomFirst = 2020804; // 需要暂停后操作

        //203001 ~ 203999: 匹配相关错误
        public const int ERR_MatchNotMaster = 203003; // 非房主不能匹配
        /// <summary>
        /// Together with ERR_MatchNotMaster, the match codes defined are 203003, 203009 and 203012
        /// through 203023. The numbers between them, and 203001–203002, have no constant.
        /// </summary>
        public const int ERR_MatchRoomIsFull = 203009; // 房间人数已满
        public const int ERR_MatchNewMasterNotFound = 203012; // 离开房间房主没找到
        public const int ERR_MatchAlreadyMatching = 203013; // 已经在匹配
        public const int ERR_MatchNotInMatching = 203014; // 没在匹配
        public const int ERR_MatchFightServerFull = 203015; // 战斗服满了
        public const int ERR_MatchRoomNotMatching = 203016; // 房间未在匹配中
        public const int ERR_MatchTimeout = 203017; // 超时时间匹配不成功，发送此消息
        public const int ERR_MatchEnteringRoomCannotCancel = 203018; //正在进入房间中， 不可取消匹配
        public const int ERR_MatchCannotEnterMatch = 203019; // 不能加入匹配队列
        public const int ERR_QuickMatchSurvival = 203020; //快速开始游戏，存活状态不允许
        public const int ERR_QuickMatchReady = 203021; //快速开始游戏，准备状态不允许
        public const int ERR_InKickOutTick = 203022; //踢人8秒内，不允许准备
        /// <summary>
        /// At 203023 this is the highest match code, and unlike its neighbours it uses the Err_
        /// prefix.
        /// </summary>
        public const int Err_CreditFightLimit = 203023; //信用分不够不能开始游戏

        //204001 ~ 204999: 游戏错误范围
        public const int ERR_FightInnerrError = 204001; // 战斗服务器内部错误
        /// <summary>
        /// With ERR_FightInnerrError, in-game codes step by one from 204001 through 204039 with no
        /// gaps. From 204021 on they carry no comment, so the name is the only description they
        /// have.
        /// </summary>
        public const int ERR_FightNightCanNotAction = 204002; // 不是夜间操作阶段
        public const int ERR_FightNightAlreadyAction = 204003; // 本次夜间已经操作
        public const int ERR_FightWitchAntidoteNotEnought = 204004; // 女巫解药不足
        public const int ERR_FightWitchPoisonNotEnought = 204005; // 女巫毒药不足
        public const int ERR_FightCannotFindTarget = 204006; // 无效的目标
        public const int ERR_FightTargetAlreadyDie = 204007; // 目标已经死亡
        public const int ERR_FightSelfAlreadyDie = 204008; // 自己已经死亡
        public const int ERR_FightAlreadyHasWereWolfSelfBurst = 204009; // 已经有狼人自爆了
        public const int ERR_FightWereWolfNotChoseKill = 204010; // 狼人没人选择击杀
        public const int ERR_FightUnitJobError = 204011; // 自己的角色和指令对不上
        public const int ERR_FightNotCurDeadAction = 204012; // 不是本次死亡的时机
        public const int ERR_FightProhetHasCheck = 204013; // 先知已经查验完毕
        public const int ERR_FightWereWolfCanSelfBurst = 204014; // 狼人可以自爆了
        public const int ERR_FightCanNotSpeak = 204015; // 现在不能发言
        public const int ERR_FightSelfNotPolice = 204016; // 自己没当上警长
        public const int ERR_FightAlReadySetBanishSpeak = 204017; // 放逐发言已经选过了
        public const int ERR_FightCannotSignUpPolice = 204018; // 自己不能上警了
        public const int ERR_FightCannotSignOutPolice = 204019; // 自己不能下警
        public const int ERR_FightCannotTransferPolice = 204020; // 选择的出选人投票能选择的人
        public const int ERR_FightCannotSetBanishSpeak = 204021;
        public const int ERR_FightCannotGuardSameSeat = 204022;
        public const int ERR_FightVoteFinish = 204023;
        public const int ERR_FightJudgeNotMaster = 204024;
        public const int ERR_FightCannotChoseSelf = 204025;
        public const int ERR_FightCannotChoseSameCamp = 204026;
        public const int ERR_FightAlReadyChoseMVP = 204027;
        public const int ERR_CantNotAdvanceSpeak = 204028;
        public const int ERR_CanNotLaunchSkill = 204029;
        public const int ERR_CanNotCharmSameTarget = 204030;
        public const int ERR_CanNotCharmSelf = 204031;
        public const int ERR_CanNotRepeatExchange = 204032;
        public const int ERR_CanNotExchangeSame = 204033;
        public const int ERR_AlreadyUseAddSpeakTime = 204034;
        public const int ERR_NotVipCannotReady = 204035;
        public const int ERR_InAnthorRoom = 204036;
        public const int ERR_IncorrectCamp = 204037;
        public const int ERR_CallTeammateCD = 204038;
        public const int ERR_FightSkillNotLearn = 204039;

        //205001 ~ 205999: 邮件相关错误
        public const int ERR_MailDataNotReady = 205001; // 邮件数据未加载完成
        /// <summary>
        /// With ERR_MailDataNotReady, mail codes step by one from 205001 through 205009.
        /// </summary>
        public const int ERR_MailNoMailUnread = 205002; // 未发现新邮件
        public const int ERR_MailNotFound = 205003; // 邮件未找到
        public const int ERR_MailNoAttachments = 205004; // 邮件不存在附件
        public const int ERR_MailGainedAttachments = 205005; // 该邮件的附件已被领取
        public const int ERR_MailInnerError = 205006; // 邮件系统内部错误
        public const int ERR_MailReadStatusError = 205007; // 读取邮件读取状态错误
        public const int ERR_MailUnRead = 205008; // 未阅读
        public const int ERR_MailUnGainAttachments = 205009; // 邮件有该邮件的附件没有收取

        //206001 ~ 206999: 道具,物品相关错误
        public const int ERR_CostItemError = 206001;
        /// <summary>
        /// Only 206001 and 206002 are defined in the item-cost band, and neither carries a
        /// description.
        /// </summary>
        public const int ERR_CostItemConfigErr = 206002;

        //207001 ~ 207999: 答题相关错误
        public const int ERR_QAInnerError = 207001; // 答题服务器内部错误
        public const int ERR_QACFGNoFount = 207002; // 表数据没有找到
        public const int ERR_QAIndexError = 207003; // 答题通知索引无效
        public const int ERR_QAOngoingOrCompleted = 207004; // 已经在答题中或者已经答过了

        //208001 ~ 208999: 排行榜相关错误范围
        public const int Err_NotFindRanking = 208001;
        /// <summary>
        /// Ranking codes take 208001 through 208003 and all use the Err_ prefix.
        /// </summary>
        public const int Err_NotFindRankingUserData = 208002;
        public const int Err_ChangCityCd = 208003;

        //209001 ~ 209999: 物品相关错误
        public const int Err_ReqUpdateItemError = 209001;
        /// <summary>
        /// Item codes begin at 209001 and run to 209004. The activity codes after them jump to
        /// 209100–209101 and then to the seven-digit 2091002–2091006, so a 209xxx range test
        /// matches only the first six.
        /// </summary>
        public const int Err_NotFindItemConfig = 209002;
        public const int Err_NotFindItem = 209003;
        public const int Err_ItemNotEnough = 209004; //物品数量不够
        public const int Err_ActovotyOver = 209100; // 活动结束
        public const int Err_AlreadySign = 209101; // 已经签到
        public const int Err_ActivityRewardAlreadyRecv = 2091002;
        public const int Err_AddSignCountIsFull = 2091003;
        public const int Err_NotFindReward = 2091004;
        public const int Err_NotFindConfig = 2091005;
        public const int Err_ActiveNotEnough = 2091006;

        //210001 ~ 210999: 任务相关错误
        public const int ERR_TaskInnerError = 210001; // 任务服务器内部错误
        /// <summary>
        /// Declaration order has no effect on const values. All of 210001–210004 are defined, with
        /// 210004 listed before 210003.
        /// </summary>
        public const int ERR_TaskTypeError = 210002; // 任务类型错误
        public const int ERR_TaskIndexError = 210004; // 任务索引无效
        public const int ERR_TaskReceiveError = 210003; // 任务无法领取奖励，已经领取或条件未达成

        //211001 ~ 211999: 基金相关错误
        public const int ERR_GrowthFundConfigNotExist = 211001;
        /// <summary>
        /// With ERR_GrowthFundConfigNotExist, fund codes take 211001 through 211003.
        /// </summary>
        public const int ERR_GrowthFundNotReward = 211002;
        public const int ERR_GrowthFundTypeError = 211003;

        //212001 ~ 212999: 限时礼包相关错误
        public const int Err_SingleBuyNotReward = 212001;
        /// <summary>
        /// Limited-time pack codes take 212001 through 212003; the first two use Err_ and the third
        /// uses ERR_.
        /// </summary>
        public const int Err_SingleBuyNoFree = 212002;
        public const int ERR_SingleBuyConfigNotExist = 212003; // 限时礼包配置不存在

        //213001 ~ 213999: 充值相关错误
        public const int Err_RealAuthFail = 2210000; // 实名认证失败
        /// <summary>
        /// Only Err_FirstRecahrgeNotReward at 213001 falls inside 213xxx. The real-name codes here
        /// use 2210000, 2210001 and 2010002–2010004, and the reward codes that follow use
        /// 2010100–2010102, so these must be matched by name, not by range.
        /// </summary>
        public const int Err_AlreadyRealAuth = 2210001;
        public const int Err_NotRealAuth = 2010002; //未实名认证
        public const int Err_RealAuthRrwardRecv = 2010003; //实名认证奖励已领取
        public const int Err_VisitorsLoginFail = 2010004; //游客登录失败

        public const int Err_RecvRewardFail = 2010100;
        public const int Err_CumChargeNotFindConfig = 2010101;
        public const int Err_CumChargeAlreadyReward = 2010102;

        public const int Err_FirstRecahrgeNotReward = 213001;
        /// <summary>
        /// Chat codes have no group comment of their own: 214001 and 214002, then 214101 through
        /// 214103, leaving 214003–214100 unassigned.
        /// </summary>
        public const int Err_ChatToFast = 214001;
        public const int Err_ChatToFastNotTips = 214002;
        public const int Err_ChatLineNotFound = 214101;
        public const int Err_ChatLineRoleFull = 214102;
        public const int Err_ForbidWords = 214103;

        //215001 ~ 215999: 战令相关错误
        public const int ERR_BattlePassLevelNotFull = 215001;
        /// <summary>
        /// Battle-pass codes are split by hundreds: 215001–215006, then 215101, then 215201–215203.
        /// </summary>
        public const int ERR_BattlePassExpNotEnough = 215002;
        public const int ERR_BattlePassLevelTooMany = 215003;
        public const int ERR_BattlePassEnded = 215004;

        public const int ERR_BattleBuyLevelDayLimit = 215005;

        public const int ERR_BattlePassSettlement = 215006;
        public const int ERR_BattlePassDrawNoReward = 215101;

        public const int ERR_BattlePassTaskRefreshLimit = 215201;
        public const int ERR_BattlePassTaskCanNotRefresh = 215202;
        public const int ERR_BattlePassPoolNoTask = 215203;

        /// <summary>
        /// This is the seven-digit 2153001, so it lies outside 215001–215999 while the other
        /// battle-pass codes lie inside.
        /// </summary>
        public const int ERR_BattlePassShopTimeLimie = 2153001;

        //220001 ~ 220999 红包相关错误
        public const int Err_RedPackNotFind = 220001;
        /// <summary>
        /// With Err_RedPackNotFind, red-packet codes step by one from 220001 through 220006.
        /// </summary>
        public const int Err_RedPackNotFindRoom = 220002;
        public const int Err_RedPackRecvDone = 220003;
        public const int Err_RedPackOverdue = 220004;
        public const int Err_SendPackCD = 220005;
        public const int Err_SendCountLimit = 220006;

        //221000 ~ 221999 CP相关错误
        public const int Err_CpParamaterError = 221000; // 参数错误
        /// <summary>
        /// The CP group runs 221000 through 221012 by ones. The next values, 221013–221029, are
        /// unassigned.
        /// </summary>
        public const int Err_CpStateNotRequest = 221001; // 状态不正确
        public const int Err_CpTargetPlayerNotOnline = 221002;
        public const int Err_CpGayNotRequest = 221003; // 不能申请相同性别
        public const int Err_CpHaveCp = 221004; // 已经有cp，不能申请
        public const int Err_CpInBackList = 221005; // 对方在申请人黑名单，不能申请黑名单
        public const int Err_CpPrecondition = 221006; // 双方条件检测不通过
        public const int Err_CpAlradyRequest = 221007; // 不能重复申请
        public const int Err_CpNotFindRequest = 221008; // 找不到对应的申请数据
        public const int Err_CpRequestEndTime = 221009; // 不能在申请截止后操作
        public const int Err_CpNotFindCertificate = 221010; // 找不到对应的结婚证
        public const int Err_CpAlreadySign = 221011; // 已经签到，不能重复签到
        public const int Err_CpRequestMaxCount = 221012; // 申请次数达到当日上限
        /// <summary>
        /// A second group in the same band starts at 221030 and runs through 221034.
        /// </summary>
        public const int Err_CreditNotAppeal = 221030; // 无法申诉，信用分不足
        public const int Err_CreditNotFindRecord = 221031; // 找不到举报记录
        public const int Err_CreditNotEnough = 221032; // 在文明期间，被举报者信用分不够50
        public const int Err_CreditNotConfig = 221033; // 信用行为配置错误
        public const int Err_ReportCD = 221034; // 举报在冷却中

        /// <summary>
        /// A third group starts at 221100 and runs through 221102, leaving 221035–221099
        /// unassigned.
        /// </summary>
        public const int Err_InviteNotFindReward = 221100; // 找不到邀请任务
        public const int Err_InviteNotRecvReward = 221101; // 无法领取邀请任务，有未领取的前置任务
        public const int Err_InviteParamaterError = 221102; // 参数错误

        //222001 ~ 222999 公会相关错误
        public const int ERR_JoinedGuild = 222001; // 玩家已经加入公会
        /// <summary>
        /// With ERR_JoinedGuild, guild codes step by one from 222001 through 222041 with no gaps.
        /// </summary>
        public const int ERR_NoJoinedGuild = 222002; // 玩家未加入公会
        public const int ERR_CreateGuildError = 222003; // 创建公会错误
        public const int ERR_GuildNotExist = 222004; // 门派或者家族不存在
        public const int ERR_GuildNeedInvite = 222005; // 门派或者家族需要邀请
        public const int ERR_GuildNotCanJoin = 222006; // 门派或者家族无法加入
        public const int ERR_GuildRepeatApplication = 222007; // 玩家重复申请加入
        public const int ERR_GuildPermissionDenied = 222008; // 没有权限
        public const int ERR_GuildTooManyMember = 222009; // 人数已经满了
        public const int ERR_GuildLeaderCannotQuit = 222010; // 家族掌门不能退出，只能解散
        public const int ERR_GuildTagetMemberNotExist = 222011; // 对方已离开门派或者家族
        public const int ERR_GuildTargetPermissionDenied = 222012; // 目标权限不能设置
        public const int ERR_GuildNotInApplicationList = 222013; // 不在申请列表
        public const int ERR_TargetJoinedGuild = 222014; // 对方已经在门派或者家族中
        public const int ERR_GuildMsgNotExist = 222015; // 邀请消息不存在
        public const int ERR_GuildApplicationListLimit = 222016; // 申请列表人数到达上限
        public const int ERR_GuildMemberNumberLimit = 222017; // 成员到达人数限制
        public const int ERR_GuildModifyNameCd = 222018; // 更改公会名字在CD中
        public const int ERR_GuildPositionNumberLimit = 222019; // 指定职位的人数有上限
        public const int ERR_GuildLeaveMsgTimesLimit = 222020; // 今天修改门派留言次数太多
        public const int ERR_GuildNameIllegal = 222021; // 创建门派名字内容错误
        public const int ERR_GuildLeaveMsgIllegal = 222022; // 门派留言内容错误
        public const int ERR_GuildDeclarationIllegal = 222023; // 门派宣言内容错误
        public const int ERR_GuildNameAlreadyExists = 222024; // 名字已经存在
        public const int ERR_GuildInviteUrlInvalid = 222025; // 邀请链接无效
        public const int ERR_GuildNeedLeaderInvite = 222026; // 需要掌门通过
        public const int ERR_GuildCityIdNotExist = 222027; // 该城市不属于任何行政区
        public const int ERR_GuildJoinLevelLimit = 222028; // 加入门派或家族等级限制
        public const int ERR_GuildCreateLevelLimit = 222029; // 创建门派或家族等级限制
        public const int ERR_GuildCreateCreditLimit = 222030; // 创建门派或家族信誉度限制
        public const int ERR_GuildModifyTemporaryMemberPos = 222031; // 门派掌门不能为挂名掌门
        public const int ERR_GuildRankNotExist = 222032; //门派或家族排行不存在
        public const int ERR_GuildKickoutMemberTimesLimit = 222033; //门派或家族踢人次数到达上限
        public const int ERR_GuildNameNotChange = 222034; //门派或家族名称未更改
        public const int ERR_GuildNeedApplyJoin = 222035; // 自由加入门派或家族需要玩家发起申请
        public const int ERR_GuildPositionEqual = 222036; //职位一样，请勿修改
        public const int ERR_GuildPositionHigher = 222037; //比自己高的职位不能设置
        public const int ERR_GuildPositionLower = 222038; //比自己低的职位不能设置
        public const int ERR_GuildContributeFundTimesLimit = 222039; //门派或家族捐款次数到达上限
        public const int ERR_GuildRewardCannotReceive = 222040; //奖励无法领取
        public const int ERR_GuildModifyIconCd = 222041; //门派或家族图标CD冷却期内

        //223001 ~ 223999 月卡相关错误
        public const int Err_MonthCardNotKikc = 223000; // 月卡未购买

        //224001 ~ 224999 段位相关错误
        public const int Err_DanNotEnough = 224000; // 积分不足以领取
        /// <summary>
        /// With Err_DanNotEnough, rank-tier codes take 224000 through 224002.
        /// </summary>
        public const int Err_DanHaveReceive = 224001; // 已领取奖励
        public const int Err_GameCountNotEnough = 224002; // 冲关次数不足以领取

        //225001 ~ 225999: 大厅组队相关
        public const int ERR_JoinedTeam = 225001; // 玩家已经加入队伍
        /// <summary>
        /// With ERR_JoinedTeam, team codes run from 225001 through 225018, with 225003 unassigned.
        /// </summary>
        public const int ERR_NoJoinedTeam = 225002; // 玩家未加入队伍
        public const int ERR_TeamNotExist = 225004; // 队伍不存在
        public const int ERR_TeamPermissionDenied = 225005; // 没有权限
        public const int ERR_InviteTimeout = 225006; // 操作已超时
        public const int ERR_TeamMemberFull = 225007; // 人数已经满了
        public const int ERR_TeamMemberNotExist = 225008; // 对方已离开队伍
        public const int ERR_PlayerOffline = 225009; // 对方离线
        public const int ERR_TargetJoinedTeam = 225010; // 对方已经进组
        public const int ERR_InMatchingOrRoom = 225011; // 游戏中，匹配中
        public const int ERR_JoinSingleTeam = 225012; // 排位赛双人组队
        public const int ERR_TeamHasOtherMember = 225013; // 队伍中有其他人，不能开始
        public const int ERR_CurDanCannotDuo = 225014; // 排位赛该段位左右1个段位才能双排
        public const int ERR_TeamMemberDanNotMatch = 225015; // 排位赛，非1个段位，不能加入
        public const int ERR_InRoomCannotQuitTeam = 225016; // 游戏中不能退出组队
        public const int ERR_HasMemberDanCannotDuo = 225017; // 排位赛中有人该段位左右1个段位才能双排
        public const int ERR_HasMemberDanNotMatch = 225018; //  队员有人非1个段位，不能加入

        //226001 ~ 226999 排位赛相关错误
        public const int ERR_NotInQualifyingMatch = 226001; // 排位赛中并未开始匹配
        /// <summary>
        /// With ERR_NotInQualifyingMatch, ranked-play codes step by one from 226001 through 226007.
        /// </summary>
        public const int ERR_CannotCancelQualifyingMatch = 226002; // 排位赛房间已经满了，不能取消匹配
        public const int ERR_QualifyingCannotReady = 226003; // 排位赛不可准备
        public const int ERR_QualifyingCannotMatch = 226004; // 此时不可匹配
        public const int ERR_QualifyingDupNotOpen = 226005; // 排位赛副本未开启
        public const int ERR_HasMemberNotReady = 226006; // 排位赛组队中，有队员未准备
        public const int ERR_HasMemberNotOnline = 226007; // 排位赛组队中，有队员不在线
        /// <summary>
        /// This is the only 227xxx code and has no group comment of its own.
        /// </summary>
        public const int ERR_DupIdError = 227001; // 副本ID错误
        // 500000 - 600000 ： PHP公共错误码段
        // 400000: PHP错误码下标起始值
        public const int ERR_PHPServerInternelError = 400000; // PHP服务器内部错误

        /// <summary>
        /// The PHP codes defined are 400000 and the 5000xx values 500000, 500002, 500020, 500021
        /// and 500023. They are not contiguous and are listed out of numeric order, which changes
        /// nothing because each const stands alone.
        /// </summary>
        public const int ERR_LoginNotFindUserInfo = 500000; // 登陆时未找到玩家信息
        public const int ERR_ItemNotEnough = 500002; // 道具数量不足
        public const int ERR_LoginTokenInvalue = 500023; // 验证码无效
        public const int ERR_PaymentPasswdNotSet = 500020; // 未设置交易密码
        public const int ERR_PaymentPasswdNotCorrect = 500021; // 交易密码错误

        // 6000000
        public const int ERR_WSSessionInvalid = 6000000; // ws session 无效
        /// <summary>
        /// At 6000001 this is the largest value in the class, still far below int's limit of
        /// 2147483647.
        /// </summary>
        public const int ERR_PhpRequstCommonError = 6000001; // PHP请求通用错误码
    }
}
