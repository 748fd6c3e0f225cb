/// <summary>
/// Holds the game's fixed table of levels and of the quests that group them, and answers every
/// lookup, neighbour and progress question about them. Quests name inclusive ranges of positions in
/// the levels array, so the array's order is what ties a level to its quest. Progress checks read
/// star counts, unlock counts and quest open times from ACCOUNT and never write them. CutLevels
/// swaps levels for an array of the same length whose tail is null, and RestoreLevels puts the full
/// one back, so every lookup skips null entries. All state is static and shared by every caller.
/// </summary>
public class LEVELS{
	/// <summary>
	/// Three quests in play order; a quest's position here is what GetQuestPrevious and
	/// GetNextQuest step through. level_idx_from and level_idx_to are inclusive positions in
	/// levels, so the three ranges 0..7 (the first leaves level_idx_from at the field's default),
	/// 8..15 and 16..23 cover all 24 level records. The later quests also set required_prev_stars
	/// and required_time, which the first does not need because IsQuestAvailable always opens it.
	/// </summary>
	private static RecordQuest[] quests = new RecordQuest[]{
		new RecordQuest { id = "game-1",
						  pic = "pic-1",
						  txt_title = new StringLocalized { ru = "ЗНАКОМСТВО", en = "ЗНАКОМСТВО" },
						  level_idx_to = 7
		},

		new RecordQuest { id = "game-2",
						  pic = "pic-2",
						  required_prev_stars = 3,
						  required_time = 3600*3, // 3 hours
						  txt_title = new StringLocalized { ru = "ОБУЧЕНИЕ", en = "ОБУЧЕНИЕ" },
						  level_idx_from = 8,
						  level_idx_to = 15
		},

		new RecordQuest { id = "game-3",
						  pic = "pic-3",
						  required_prev_stars = 3,
						  required_time = 3600*6, // 6 hours
						  txt_title = new StringLocalized { ru = "ПУТЕШЕСТВИЕ", en = "ПУТЕШЕСТВИЕ" },
						  level_idx_from = 16,
						  level_idx_to = 23
		}
	};

	/// <summary>
	/// Null until the first CutLevels call with a smaller count, after which it keeps the full
	/// level table so that RestoreLevels and any later cut work from the complete list rather than
	/// from an already cut one.
	/// </summary>
	private static RecordLevel[] levelsBuff = null;

	/// <summary>
	/// The 24 level records in play order. An entry's index is the level index that quests,
	/// GetLevel(int) and IsFreeLevel work with, so reordering or inserting entries shifts every
	/// quest range. Only some entries set video or the timeGold, timeSilver and timeCooper trio,
	/// and where the trio is set its values rise in that order, for example 30, 45, 180. In every
	/// entry visual holds the same text as id, but GetLevelByVisual searches only visual.
	/// </summary>
	private static RecordLevel[] levels = new RecordLevel[]{ 
		new RecordLevel { id = "scene-0A",
						  visual = "scene-0A",
						  pic = "pic-0A",
						  txt_title = new StringLocalized { ru = "ОТКРОЙ КАРТИНКУ", en = "ОТКРОЙ КАРТИНКУ" },
						  txt_intro = new StringLocalized { ru = "Чтобы открыть всю картинку запоминай и нажимай фрагменты, которые тебе показывает пингвин Пин", en = "" },
						  txt_finish = new StringLocalized { ru = "Картинка открыта! И похоже, что друзья давно не заглядывали к Пину в гости. И он заскучал...", en = "" },
						  txt_fail = new StringLocalized { ru = "Ты делаешь слишком много ошибок! Так ты будешь открывать картинку до утра! Попробуем ещё раз?", en = "" },
						  audio_intro = "scene0a-text-intro",
						  audio_finish = "scene0a-text-finish",
						  audio_fail = "scene0a-text-fail",
						  video = "video-0.mp4"
		},

		new RecordLevel { id = "scene-1",
						  visual = "scene-1",
						  pic = "pic-1",
						  txt_title = new StringLocalized { ru = "СБОРКА", en = "СБОРКА" },
						  txt_intro = new StringLocalized { ru = "Чтобы сделать свою жизнь интереснее, Пин спроектировал новый удивительный аппарат. Управляя подъемным краном помоги Пину собрать элементы конструкции вместе.", en = "" },
						  txt_finish = new StringLocalized { ru = "Оказывается новое изобретение Пина - это маленький робот-смешарик!", en = "" },
						  txt_fail = new StringLocalized { ru = "Ты делаешь слишком много ошибок и можешь испортить изобретение Пина!", en = "" },
						  audio_intro = "scene1-text-intro",
						  audio_finish = "scene1-text-finish",
						  audio_fail = "scene1-text-fail",
						  video = "video-1.mp4"
		},
	
		new RecordLevel { id = "scene-1A",
						  visual = "scene-1A",
						  pic = "pic-1A",
						  txt_title = new StringLocalized { ru = "ВО ДВОРЕ", en = ""},
						  txt_intro = new StringLocalized { ru = "Расставь фрагменты картинки по местам, чтобы узнать, что увидел Ёжик, заглянув во двор позади ангара.", en = "" },
						  txt_finish = new StringLocalized { ru = "Картинка собрана и теперь видно, что во дворе сидит маленький робот Пина и играет в куличики!", en = "" },
						  txt_fail = new StringLocalized { ru = "Ты слишком долго собираешь картинку, а Ёжик не может ждать так долго. Постарайся быть расторопнее!", en = "" },
						  audio_intro = "scene1a-text-intro",
						  audio_finish = "scene1a-text-finish",
						  audio_fail = "scene1a-text-fail",
						  video = "video-2.mp4",
						  timeGold = 30,
						  timeSilver = 45,
						  timeCooper = 180
		},

		new RecordLevel { id = "scene-2",
						  visual = "scene-2",
						  pic = "pic-2",
						  txt_title = new StringLocalized { ru = "ПОГОНЯ", en = "" },
						  txt_intro = new StringLocalized { ru = "Маленький робот так испугался Ёжика, что стремглав помчался в ангар к Пину. Нажимая на кнопки помоги ему подпрыгивать и пригибаться, чтобы миновать препятствия.", en = "" },
						  txt_finish = new StringLocalized { ru = "Ты помог маленькому роботу добраться до ангара, где его ждал Пин. Что же произошло дальше?", en = "" },
						  txt_fail = new StringLocalized { ru = "Маленький робот слишком часто натыкатеся на препятствия и может что-нибудь себе повредить.", en = "" },
						  audio_intro = "scene2-text-intro",
		  				  audio_finish = "scene2-text-finish",
						  audio_fail = "scene2-text-fail"
		},

		new RecordLevel { id = "scene-2A",
						  visual = "scene-2A",
						  pic = "pic-2A",
						  txt_title = new StringLocalized { ru = "АНГАР ПИНА", en = "" },
						  txt_intro = new StringLocalized { ru = "Открой картинку, чтобы узнать, что же произошло, когда и маленький робот, и смешарики собрались в ангаре Пина", en = "" },
						  txt_finish = new StringLocalized { ru = "Картинка открыта! И похоже, что бояться нечего - Пин просто хочет познакомить смешариков со своим новым другом!", en = "" },
						  txt_fail = new StringLocalized { ru = "Ты делаешь слишком много ошибок и можешь не узнать, что же произошло в ангаре!", en = "" },
						  audio_intro = "scene2a-text-intro",
						  audio_finish = "scene2a-text-finish",
						  audio_fail = "scene2a-text-fail",
						  video = "video-3.mp4"
		},

		new RecordLevel { id = "scene-3",
						  visual = "scene-3",
						  pic = "pic-3",
						  txt_title = new StringLocalized { ru = "МЯЧИК", en = "" },
						  txt_intro = new StringLocalized { ru = "На следующий день Крош и Ёжик пригласили Биби поиграть. Перемещая маленького робота влево и вправо помоги ему отбивать мячик, который подают друзья.", en = "" },
						  txt_finish = new StringLocalized { ru = "Ты здорово помог Биби! Игра удалась и друзья остались очень довольны!", en = "" },
						  txt_fail = new StringLocalized { ru = "Ты пропускаешь слишком много мячей и это может испортить всю игру!", en = "" },
						  audio_intro = "scene3-text-intro",
						  audio_finish = "scene3-text-finish",
						  audio_fail = "scene3-text-fail"
		},

		new RecordLevel { id = "scene-3A",
						  visual = "scene-3A",
						  pic = "pic-3A",
						  txt_title = new StringLocalized { ru = "СОБЕРИ КАРТИНКУ", en = "" },
						  txt_intro = new StringLocalized { ru = "Собери картинку и узнай, чем ещё занимались Биби и Ёжик в этот день!", en = "" },
						  txt_finish = new StringLocalized { ru = "Картинка собрана и на ней видно, что Биби и Ёжик играют в шашки! Или это не совсем шашки?", en = "" },
						  txt_fail = new StringLocalized { ru = "Ты слишком долго собираешь картинку! Так можно провозиться до самого вечера! Попробуем ещё раз?", en = "" },
						  audio_intro = "scene3a-text-intro",
						  audio_finish = "scene3a-text-finish",
						  audio_fail = "scene3a-text-fail",
						  timeGold = 25,
						  timeSilver = 45,
						  timeCooper = 180
		},

		new RecordLevel { id = "scene-4",
						visual = "scene-4",
						pic = "pic-4",
						txt_title = new StringLocalized { ru = "ВЫШИБАЛЫ", en = "" },
						txt_intro = new StringLocalized { ru = "Оказывается Ёжик решил научить Биби играть в \"Чапая\". Стреляя белыми шашками надо сбросить с доски все черные фигуры. Справишься?", en = "" },
						txt_finish = new StringLocalized { ru = "Ты замечательно справился с задачей и помог Биби освоить новую увлекательную игру!\nА чем бы заняться теперь?", en = "" },
						txt_fail = new StringLocalized { ru = "Ты потерял все белые фигуры! Ну и как ты собираешься играть дальше? Давай попробуем заново...", en = "" },
						audio_intro = "scene4-text-intro",
						audio_finish = "scene4-text-finish",
						audio_fail = "scene4-text-fail"
		},

		new RecordLevel { id = "scene-4A",
						visual = "scene-4A",
						pic = "pic-4A",
						txt_title = new StringLocalized { ru = "РАСКРОЙ КАРТИНКУ", en = "" },
						txt_intro = new StringLocalized { ru = "Опять закрытая картинка! Открой её скорее, чтобы узнать, чем ещё заинтересовался Биби!", en = "" },
						txt_finish = new StringLocalized { ru = "Теперь на картинке видно, что Биби увлёкся обучением и Ёжик помогает ему получать новые знания!", en = "" },
						txt_fail = new StringLocalized { ru = "Если ты будешь так часто ошибаться, то ничего не сможешь узнать про новые увлечения маленького робота!", en = "" },
						audio_intro = "scene4a-text-intro",
						audio_finish = "scene4a-text-finish",
						audio_fail = "scene4a-text-fail",
						video = "video-4.mp4"
		},

		new RecordLevel { id = "scene-5",
						visual = "scene-5",
						pic = "pic-5",
						txt_title = new StringLocalized { ru = "ПОЛЕЗНАЯ РАБОТА", en = "" },
						txt_intro = new StringLocalized { ru = "Чтобы научить Биби лучше распознавать инструменты помоги ему находить и относить друзьям те предметы, которые они просят.", en = "" },
						txt_finish = new StringLocalized { ru = "С твоей помощью Биби превосходно справился с задачей! И теперь он больше не будет путать отвёртку со сварочным аппаратом!", en = "" },
						txt_fail = new StringLocalized { ru = "Ты слишком долго водишь Биби по лабиринту. Так можно провозиться до самого вечера! Постарайся быть расторопнее!", en = "" },
						audio_intro = "scene5-text-intro",
						audio_finish = "scene5-text-finish",
						audio_fail = "scene5-text-fail",
						timeGold = 75,
						timeSilver = 150,
						timeCooper = 300
		},

		new RecordLevel { id = "scene-5A",
						visual = "scene-5A",
						pic = "pic-5A",
						txt_title = new StringLocalized { ru = "СОБЕРИ КАРТИНКУ", en = "" },
						txt_intro = new StringLocalized { ru = "Собери картику, чтобы узнать, как дальше продвигается обучение маленького Биби!", en = "" },
						txt_finish = new StringLocalized { ru = "Надо же, Биби уже сел за парту! Похоже, что его обучение становится всё серьёзнее!", en = "" },
						txt_fail = new StringLocalized { ru = "Если так долго собирать картинку, Биби закончит учёбу и уйдёт домой! Постарайся быть расторопнее!", en = "" },
						audio_intro = "scene5a-text-intro",
						audio_finish = "scene5a-text-finish",
						audio_fail = "scene5a-text-fail",
						timeGold = 45,
						timeSilver = 120,
						timeCooper = 300
		},

		new RecordLevel { id = "scene-6",
						visual = "scene-6",
						pic = "pic-6",
						txt_title = new StringLocalized { ru = "АРИФМЕТИКА", en = ""},
						txt_intro = new StringLocalized { ru = "Сегодня Пин решил обучить Биби арифметике. Помоги Биби распознать, какие из написанных формул верные, а какие нет", en = "" },
						txt_finish = new StringLocalized { ru = "С твоей помощью Биби разобрался с арифметикой и прекрасно справился с задачами Пина! Что там у нас дальше?", en = "" },
						txt_fail = new StringLocalized { ru = "Ты делаешь слишком много ошибок! Постарайся сосредоточиться и попробуй ещё раз...", en = "" },
						audio_intro = "scene6-text-intro",
						audio_finish = "scene6-text-finish",
						audio_fail = "scene6-text-fail"
		},

		new RecordLevel { id = "scene-6A",
						visual = "scene-6A",
						pic = "pic-6A",
						txt_title = new StringLocalized { ru = "ОТКРОЙ КАРТИНКУ", en = "" },
						txt_intro = new StringLocalized { ru = "Открой картинку, чтобы узнать, как продолжается обучение любознательного Биби!", en = "" },
						txt_finish = new StringLocalized { ru = "Похоже, что Биби и Пин переключились на более сложные предметы! Биби явно делает успехи в обучении!", en = "" },
						txt_fail = new StringLocalized { ru = "Ты слишком часто ошибаешься! Чтобы открыть эту картинку тебе надо быть внимательнее!", en = "" },
						audio_intro = "scene6a-text-intro",
						audio_finish = "scene6a-text-finish",
						audio_fail = "scene6a-text-fail"
		},

		new RecordLevel { id = "scene-7",
						visual = "scene-7",
						pic = "pic-7",
						txt_title = new StringLocalized { ru = "БИБЛИОТЕКА", en = "" },
						txt_intro = new StringLocalized { ru = "Биби стал так быстро читать, что Пин не успевает подавать ему книги. Раскладывай падающие книжки по нужным темам, чтобы Биби не запутался в названиях.", en = "" },
						txt_finish = new StringLocalized { ru = "Ты помог Биби изучить всю библиотеку Пина! Интересно, чем теперь займётся любознательный малыш?", en = "" },
						txt_fail = new StringLocalized { ru = "Ты слишком часто путаешь книжки. Это мешает Биби усваивать знания. Постарайся быть внимательнее!", en = "" },
						audio_intro = "scene7-text-intro",
						audio_finish = "scene7-text-finish",
						audio_fail = "scene7-text-fail"
		},

		new RecordLevel { id = "scene-7A",
						visual = "scene-7A",
						pic = "pic-7A",
						txt_title = new StringLocalized { ru = "ФОРМУЛЫ НА ПЕСКЕ", en = "" },
						txt_intro = new StringLocalized { ru = "Ну вот, опять картинка закрыта! Открой её скорее, чтобы узнать, чем занят Биби, пока Крош и Ёжик играют на пляже.", en = "" },
						txt_finish = new StringLocalized { ru = "Похоже, то Биби решил повторить изученный материал и выписать на песке всё, что запомнил! Какой способный ученик!", en = "" },
						txt_fail = new StringLocalized { ru = "Прошло слишком много времени, а ты так и узнал, чем занят Биби! Давай попробуем ещё раз?", en = "" },
						audio_intro = "scene7a-text-intro",
						audio_finish = "scene7a-text-finish",
						audio_fail = "scene7a-text-fail"
		},

		new RecordLevel { id = "scene-8",
						visual = "scene-8",
						pic = "pic-8",
						txt_title = new StringLocalized { ru = "ОПЯТЬ ШАШКИ", en = "" },
						txt_intro = new StringLocalized { ru = "Биби опять решил сыграть с Ёжиком в \"Чапая\". Правда на этот раз он усложнил задачу! Но с твоей помощью он обязательно справится!", en = "" },
						txt_finish = new StringLocalized { ru = "Ты превосходно справился с игрой! И теперь Биби пора заняться более сложными и интересными делами!", en = "" },
						txt_fail = new StringLocalized { ru = "Ты растерял все белые фишки и не сможешь играть дальше! Придётся начинать заново...", en = "" },
						audio_intro = "scene8-text-intro",
						audio_finish = "scene8-text-finish",
						audio_fail = "scene8-text-fail"
		},

		new RecordLevel { id = "scene-8A",
						visual = "scene-8A",
						pic = "pic-8A",
						txt_title = new StringLocalized { ru = "ПОСЛЕДНИЙ УРОК", en = "" },
						txt_intro = new StringLocalized { ru = "И вот однажды вечером, когда Пин уже задремал, любопытный Биби начал изучать...\nА вот чтобы узнать, что именно начал изучать Биби, тебе надо открыть картинку!", en = "" },
						txt_finish = new StringLocalized { ru = "Оказывается Биби изучает новую книгу с чертежами и формулами, которую он отыскал в ангаре Пина! Уж не собрался ли он что-нибудь смастерить?", en = "" },
						txt_fail = new StringLocalized { ru = "Если ты и дальше будешь так часто ошибаться, то разбудишь Пина и отвлечёшь Биби от занятий! Попробуем заново?", en = "" },
						audio_intro = "scene8a-text-intro",
						audio_finish = "scene8a-text-finish",
						audio_fail = "scene8a-text-fail"
		},

		new RecordLevel { id = "scene-9",
						visual = "scene-9",
						pic = "pic-9",
						txt_title = new StringLocalized { ru = "ЗВЕЗДОЛЁТ", en = "" },
						txt_intro = new StringLocalized { ru = "С помощью найденной книги и полученных знаний Биби смастерил запчасти для звездолёта. Теперь их надо соединить вместе. Поможешь?", en = "" },
						txt_finish = new StringLocalized { ru = "С твоей помощью Биби собрал фантастический звездолёт! И теперь перед Биби открыты новые горизонты!", en = "" },
						txt_fail = new StringLocalized { ru = "Ты так часто ошибаешься, что можешь повредить запчасти звездолёта! С космическими технологиями надо быть внимательнее!", en = "" },
						audio_intro = "scene9-text-intro",
						audio_finish = "scene9-text-finish",
						audio_fail = "scene9-text-fail"
		},	

		new RecordLevel { id = "scene-9A",
						visual = "scene-9A",
						pic = "pic-9A",
						txt_title = new StringLocalized { ru = "НОЧЬ ПИНА", en = "" },
						txt_intro = new StringLocalized { ru = "Скорее открой картинку, чтобы узнать, что делает тем времени Пин? Знает ли он про изобретение Биби?", en = "" },
						txt_finish = new StringLocalized { ru = "Оказывается Пин просто крепко спит в своём холодильнике! Неужели он так и проспит отлёт Биби к звёздам?", en = "" },
						txt_fail = new StringLocalized { ru = "Ты слишком часто ошибаешься! Чтобы открыть картинку тебе следует быть внимательнее!", en = "" },
						audio_intro = "scene9a-text-intro",
						audio_finish = "scene9a-text-finish",
						audio_fail = "scene9a-text-fail",
						video = "video-5.mp4"
		},

		new RecordLevel { id = "scene-10",
						visual = "scene-10",
						pic = "pic-10",
						txt_title = new StringLocalized { ru = "ПОЛЁТ БИБИ", en = "" },
						txt_intro = new StringLocalized { ru = "Стоило Биби вылететь в открытый космос, как его звездолёт попал в облако космического мусора! Помоги Биби облетать препятствия и миновать опасный участок!", en = "" },
						txt_finish = new StringLocalized { ru = "Ты помог Биби миновать космический мусор и добраться до Луны! А теперь мягкой посадки!", en = ""},
						txt_fail = new StringLocalized { ru = "Ты слишком часто врезаешься в препятствия и это может повредить звездолёт Биби!", en = "" },
						audio_intro = "scene10-text-intro",
						audio_finish = "scene10-text-finish",
						audio_fail = "scene10-text-fail"
		},

		new RecordLevel { id = "scene-10A",
						visual = "scene-10A",
						pic = "pic-10A",
						txt_title = new StringLocalized { ru = "НА ЛУНЕ", en = "" },
						txt_intro = new StringLocalized { ru = "Открой картинку, чтобы узнать, удалось ли Биби посадить звездолёт на Луну и что он теперь там делает.", en = "" },
						txt_finish = new StringLocalized { ru = "Судя по всему посадка прошла успешно! Кроме того Биби встретил на Луне старый луноход!", en = "" },
						txt_fail = new StringLocalized { ru = "Ты слишком часто ошибаешься, а космос не прощает ошибок! Надо быть внимательнее!", en = "" },
						audio_intro = "scene10a-text-intro",
						audio_finish = "scene10a-text-finish",
						audio_fail = "scene10a-text-fail"
		},

		new RecordLevel { id = "scene-11",
						visual = "scene-11",
						pic = "pic-11",
						txt_title = new StringLocalized { ru = "ПЕРЕДАЙ СИГНАЛ", en = "" },
						txt_intro = new StringLocalized { ru = "Биби починил старый луноход и решил с его помощью передать сигнал своим друзьям на Землю. Нажимая на кнопки перемещай луноход в сторону от падающих метеоритов!", en = "" },
						txt_finish = new StringLocalized { ru = "Ты помог Биби передать сигнал Пину и его друзьям! Интересно, удалось ли Пину расшифровать сообщение?", en = "" },
						txt_fail = new StringLocalized { ru = "Луноход слишком старый не сможет выдержать такого частого попадания метеоритов! Будь внимательнее!", en = ""},
						audio_intro = "scene11-text-intro",
						audio_finish = "scene11-text-finish",
						audio_fail = "scene11-text-fail"
		},

		new RecordLevel { id = "scene-11A",
						visual = "scene-11A",
						pic = "pic-11A",
						txt_title = new StringLocalized { ru = "НА ЗЕМЛЕ", en = "" },
						txt_intro = new StringLocalized { ru = "А тем временем... А тем временем открой картинку, чтобы узнать, чем сейчас занят Пин вдалеке от Биби на планете Земля?", en = "" },
						txt_finish = new StringLocalized { ru = "На Земле сейчас зима и Пин разгребает снег около своего ангара! Но получит ли он сообщение от Биби?", en = "" },
						txt_fail = new StringLocalized { ru = "Пока ты делаешь ошибки Пин может уйти домой и ты ничего не узнаешь! Попробуем ещё раз?", en = "" },
						audio_intro = "scene11a-text-intro",
						audio_finish = "scene11a-text-finish",
						audio_fail = "scene11a-text-fail",
						video = "video-6.mp4"
		},

		new RecordLevel { id = "scene-12",
						visual = "scene-12",
						pic = "pic-12",
						txt_title = new StringLocalized { ru = "СООБЩЕНИЕ", en = "" },
						txt_intro = new StringLocalized { ru = "Друзья получили сообщение от Биби! Но вот беда, некоторые буквы в тексте перепутаны! Расставь буквы по местам, чтобы прочесть сообщение полностью!", en = "" },
						txt_finish = new StringLocalized { ru = "Сообщение восстановлено! Теперь друзья смогут прочитать, что там им прислал Биби!", en = "" },
						txt_fail = new StringLocalized { ru = "Ты слишком долго разбираешься с текстом! У Пина и его друзей не хватит терпения тебя ждать! Постарайся быть расторопнее!", en = "" },
						audio_intro = "scene12-text-intro",
						audio_finish = "scene12-text-finish",
						audio_fail = "scene12-text-fail",
						timeGold = 45,
						timeSilver = 90,
						timeCooper = 120,
						video = "video-7.mp4"
		}
	};

	/// <summary>
	/// Returns the live array rather than a copy, so after CutLevels the caller sees the null tail,
	/// and an array obtained before a cut or restore keeps pointing at the old table.
	/// </summary>
	public static RecordLevel[] GetLevels(){
		return(levels);
	}

	/// <summary>
	/// Out-of-range indices, including negative ones, give null instead of throwing; after a cut,
	/// an index past the free count also gives null because that slot holds null.
	/// </summary>
	public static RecordLevel GetLevel(int n){
		if(n >= 0 && n < levels.Length){
			return(levels[n]);
		}
		return(null);
	}
	
	/// <summary>
	/// Linear scan that returns the first record whose id matches; null slots left by CutLevels are
	/// skipped, so a cut level is not found by id.
	/// </summary>
	public static RecordLevel GetLevel(string level_id){
		foreach(RecordLevel level in levels){
			if(level != null && level.id == level_id){
				return(level);
			}
		}
		return(null);
	}

	/// <summary>
	/// The loop stops one short of the end, so the last level, or an id that is not present, yields
	/// null. After a cut, the last free level yields the null slot that follows it.
	/// </summary>
	public static RecordLevel GetNextLevel(string level_id){
		for(int i=0; i < levels.Length-1; ++i){
			if(levels[i] != null && levels[i].id == level_id){
				return(levels[i+1]);
			}
		}
		return(null);
	}

	/// <summary>
	/// Starting at 1 means the first level has no predecessor and yields null, as does an unknown
	/// id.
	/// </summary>
	public static RecordLevel GetPreviousLevel(string level_id){
		for(int i=1; i < levels.Length; ++i){
			if(levels[i] != null && levels[i].id == level_id){
				return(levels[i-1]);
			}
		}
		return(null);
	}

	/// <summary>
	/// Returns the array position of the level, or -1 when the id is absent or its slot was nulled
	/// by a cut. IsFreeLevel(string) passes this value on without checking it.
	/// </summary>
	public static int GetLevelIndex(string level_id){
		for(int i=0; i < levels.Length; ++i){
			if(levels[i] != null && levels[i].id == level_id){
				return(i);
			}
		}
		return(-1);
	}

	/// <summary>
	/// Same first-match scan as GetLevel(string) but compares the visual field, again skipping null
	/// slots.
	/// </summary>
	public static RecordLevel GetLevelByVisual(string visual){
		foreach(RecordLevel level in levels){
			if(level != null && level.visual == visual){
				return(level);
			}
		}
		return(null);
	}

	/// <summary>
	/// Finds the first level the player has not yet earned stars on, right after one they have. It
	/// scans from index 1 and stops at the first slot whose predecessor has at least one star while
	/// the slot itself has none.
	/// </summary>
	public static int GetLastLevelIndex(){
		// Null slots from a cut are skipped entirely, so neither test runs for them.
		for(int i=1; i < levels.Length; ++i){
			if(levels[i] != null){
				int stars = ACCOUNT.GetStars(levels[i].id);
				// Trace: with stars on levels 0, 1 and 2 and none on 3, the first match is i = 3,
				// so 3 is returned. With no stars anywhere, nothing matches and the result is 0.
				if(ACCOUNT.GetStars(levels[i-1].id) > 0 && stars < 1){
					return(i);
				}
				// When every level up to the end has stars, no slot meets the first test, so the
				// last index is returned instead of falling through to 0.
				if(i == (levels.Length-1) && stars > 0){
					return(i);
				}
			}
		}
		// Reached when no level has stars, or when no transition from a starred level to an
		// unstarred one is found among non-null slots.
		return(0);
	}

	/// <summary>
	/// After a cut this still reports the full count, because CutLevels keeps the array length and
	/// only nulls the tail.
	/// </summary>
	public static int GetLevelsCount(){
		return(levels.Length);
	}

	/// <summary>
	/// Cuts to the last, and so the largest reachable, entry of ACCOUNT.FREE_LEVELS_COUNTS.
	/// </summary>
	public static void CutLevels(){
		int count = ACCOUNT.FREE_LEVELS_COUNTS[ACCOUNT.FREE_LEVELS_COUNTS.Length-1];
		CutLevels(count);
	}

	/// <summary>
	/// Keeps only the first n levels, leaving the array length unchanged and the rest null. A count
	/// equal to or above the level count changes nothing, and a negative count nulls every slot.
	/// </summary>
	public static void CutLevels(int n){
		if(n < LEVELS.levels.Length){
			// The full table is saved only once, so cutting to 8 and then to 16 copies 16 levels
			// from the full table, not 8 from the earlier cut.
			if(levelsBuff == null){
				levelsBuff = LEVELS.levels;
			}
			// A fresh array is allocated rather than nulling slots in place, because levels may
			// still be the same object as levelsBuff, and clearing it would destroy the saved
			// copy.
			levels = new RecordLevel[levelsBuff.Length];
			for(int i=0; i < n; i++){
				levels[i] = levelsBuff[i];
			}
		}
	}

	/// <summary>
	/// Does nothing before any cut. levelsBuff stays set afterwards, so a later cut reuses it.
	/// </summary>
	public static void RestoreLevels(){
		if(levelsBuff != null){
			levels = levelsBuff;
		}
	}

	/// <summary>
	/// An unknown or cut id becomes index -1 and goes through the same test as a real index.
	/// </summary>
	public static bool IsFreeLevel(string id){
		int index = GetLevelIndex(id);
		return(IsFreeLevel(index));
	}

	/// <summary>
	/// A level counts as free when some tier in ACCOUNT.FREE_LEVELS_COUNTS has already been reached
	/// by the unlocked count and the level's 1-based position falls within that tier.
	/// </summary>
	public static bool IsFreeLevel(int index){
		for(int i=0; i < ACCOUNT.FREE_LEVELS_COUNTS.Length; i++){
			int count = ACCOUNT.FREE_LEVELS_COUNTS[i];
			// Trace with tiers {8, 16} and 16 levels unlocked: index 10 gives position 11, which
			// is not within 8 but is within 16, so the result is true. With 8 unlocked, the 16
			// tier fails its first test and the result is false. An index of -1 gives position 0,
			// so it passes the second test for any non-negative tier.
			if(ACCOUNT.GetLevelsUnlocked() >= count && ((index+1) <= count)){
					return(true);
			}
		}
		return(false);
	}
	
	/// <summary>
	/// Out-of-range indices give null. GetQuestPrevious relies on this for the first quest and for
	/// unknown ids.
	/// </summary>
	public static RecordQuest GetQuest(int index){
		if(index >= 0 && index < quests.Length){
			return(quests[index]);
		}
		return(null);
	}
	
	/// <summary>
	/// Matches on id only. Unlike the level lookups it has no null check, since the quest table is
	/// never cut.
	/// </summary>
	public static RecordQuest GetQuest(string quest_id){
		foreach(RecordQuest quest in quests){
			if(quest.id == quest_id){
				return(quest);
			}
		}
		return(null);
	}
	
	/// <summary>
	/// Returns -1 when no quest has this id.
	/// </summary>
	public static int GetQuestIndex(string quest_id){
		for(int i=0; i < quests.Length; ++i){
			if(quests[i].id == quest_id){
				return(i);
			}
		}
		return(-1);
	}
	
	/// <summary>
	/// Both the first quest (index 0 gives -1) and an unknown id (index -1 gives -2) reach GetQuest
	/// with a negative index and so yield null.
	/// </summary>
	public static RecordQuest GetQuestPrevious(string quest_id){
		int index = GetQuestIndex(quest_id);
		return GetQuest(index-1);
	}
	
	/// <summary>
	/// Returns the shared array itself, not a copy.
	/// </summary>
	public static RecordQuest[] GetQuests(){
		return(quests);
	}
	
	/// <summary>
	/// An unknown id makes GetQuest return null, which the overload below treats as complete.
	/// </summary>
	public static bool IsPreviousQuestComplete(string quest_id){
		RecordQuest quest = GetQuest(quest_id);
		return(IsPreviousQuestComplete(quest));
	}

	/// <summary>
	/// True for a null quest, for the first quest, and for any quest whose predecessor has at least
	/// one quest star in ACCOUNT.
	/// </summary>
	public static bool IsPreviousQuestComplete(RecordQuest quest){
		if(quest == null){
			return(true);
		}
		RecordQuest prevQuest = GetQuestPrevious(quest.id);
		if(prevQuest == null || ACCOUNT.GetQuestStars(prevQuest.id) > 0){
			return(true);
		}
		return(false);
	}

	public static bool IsQuestAvailable(string quest_id){
		RecordQuest quest = GetQuest(quest_id);
		return(IsQuestAvailable(quest));
	}

	/// <summary>
	/// Decides whether a quest can be entered. The first quest is always open. Any later quest
	/// needs at least one star on the previous quest, plus one of these: the full account version,
	/// enough stars on the previous quest, or the quest's open time having passed.
	/// </summary>
	public static bool IsQuestAvailable(RecordQuest quest){
		
		// The quest is dereferenced without a null check, so callers must pass an existing quest.
		RecordQuest prevQuest = GetQuestPrevious(quest.id);
		if(prevQuest == null){
			return(true);
		}
		// Compared below against the current time in file-time units, 100-nanosecond ticks since
		// 1601 UTC, so the value from ACCOUNT must use the same scale.
		long questOpenTime = ACCOUNT.GetQuestOpenTime(quest);
		long now = System.DateTime.UtcNow.ToFileTimeUtc();
		int prev_quest_stars = ACCOUNT.GetQuestStars(prevQuest.id);
		// Without a single star on the previous quest, none of the three routes below are checked
		// and the result is false.
		if(prev_quest_stars > 0){
			// Trace for the second quest, which has required_prev_stars 3: with 2 stars on the
			// first quest, a non-full version and the open time still ahead, every test fails and
			// the result is false. With 3 stars the second test passes, and once now reaches
			// questOpenTime the result is true even with one star.
			if(ACCOUNT.GetVersion() == RecordAccount.Version.FULL || quest.required_prev_stars <= prev_quest_stars || now >= questOpenTime){
				return(true);
			}
		}
		return(false);
	}

	/// <summary>
	/// Scanning from the end returns the furthest quest that IsQuestAvailable accepts.
	/// </summary>
	public static RecordQuest GetLastAvailableQuest(){
		for(int i=quests.Length-1;i >= 0; i--){
			if(IsQuestAvailable(quests[i])){
				return(quests[i]);
			}
		}
		// Normally not reached, since the first quest has no predecessor and the loop always
		// accepts it; it remains as a fallback return.
		return(quests[0]);
	}
	
	/// <summary>
	/// An unknown quest id makes GetQuest return null, so the result is false.
	/// </summary>
	public static bool QuestHasLevel(string quest_id, string level_id){
		RecordQuest quest = GetQuest(quest_id);
		return(QuestHasLevel(quest, level_id));
	}
	
	/// <summary>
	/// Checks the quest's inclusive index range through GetLevel(int), so indices outside the array
	/// and slots nulled by a cut never match, even when the id exists in the full table.
	/// </summary>
	public static bool QuestHasLevel(RecordQuest quest, string level_id){
		if(quest != null){
			for(int i=quest.level_idx_from; i <= quest.level_idx_to; i++){
				RecordLevel level = GetLevel(i);
				if(level != null && level.id == level_id){
					return(true);
				}
			}
		}
		return(false);
	}

	/// <summary>
	/// A null quest gives null instead of throwing.
	/// </summary>
	public static RecordQuest GetNextQuest(RecordQuest quest){
		if(quest != null){
			return(GetNextQuest(quest.id));
		}
		return(null);
	}
	
	/// <summary>
	/// The last quest, or an id not in the table, yields null. The bound test inside the condition
	/// keeps i+1 within the array.
	/// </summary>
	public static RecordQuest GetNextQuest(string quest_id){
		for(int i=0; i < quests.Length; ++i){
			if(quests[i].id == quest_id && i < quests.Length-1){
				return(quests[i+1]);
			}
		}
		return(null);
	}
}
