/* Example site data: two portals and their modules, a tree view widget on module 10, and the news it shows. */
INSERT INTO {databaseOwner}[{objectQualifier}Portals] ([PortalID], [GUID]) VALUES (0, '2f1c6a8e-3b4d-4e5f-8a9b-0c1d2e3f4a5b'), (1, '7d8e9f0a-1b2c-4d3e-9f4a-5b6c7d8e9f0a')
GO
INSERT INTO {databaseOwner}[{objectQualifier}Modules] ([ModuleID], [PortalID]) VALUES (10, 0), (11, 0), (12, 1)
GO
EXEC {databaseOwner}[{objectQualifier}CreateOrUpdateWidgetSettings] 10, 0, 1
GO
INSERT INTO {databaseOwner}[{objectQualifier}LanraVexnews_Modules_Widget_TreeView_Settings]
    ([ModuleID], [Theme], [ThemeStyle], [ShowRssLink], [ShowAllCategories], [ExpandAllCategories], [AutoAddChildCategories], [OpenInModuleID],
     [PermissionSource], [PermissionSourceID], [DisplayAllAuthors], [DisplayHeader], [IsSocialInstance], [PassAuthorUserID], [HideUnlocalizedItems],
     [ShowArticles], [Imported], [FilterByArticles], [FilterByEvents], [FilterByEventsLimitByDays], [OrderByCustomFieldID], [ArticlesOrderBy],
     [ArticlesOrderByDirection], [NodeExpandLevel], [HtmlTemplate], [EventsFilterType])
VALUES (10, 'Default', 'Light', 0, 0, 0, 1, 20, 1, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, NULL, NULL, 'ActiveStartDate', 'DESC', 2, '', 0)
GO
INSERT INTO {databaseOwner}[{objectQualifier}LanraVexNews_Widget_CategoryFilter] ([ModuleID], [CategoryID]) VALUES (10, 1), (10, 4)
GO
INSERT INTO {databaseOwner}[{objectQualifier}LanraVexNews_Widget_AuthorFilter] ([ModuleID], [UserID]) VALUES (10, 2)
GO
INSERT INTO {databaseOwner}[{objectQualifier}LanraVexnews_Categories] ([CategoryID], [PortalID], [ParentCategoryID], [CategoryName], [Position], [CategoryURL], [Show])
VALUES (1, 0, 0, 'News', 1, '/news', 1), (2, 0, 1, 'Sports', 1, '/news/sports', 1), (3, 0, 1, 'Politics', 2, '/news/politics', 1),
       (4, 0, 0, 'Events', 2, '/events', 1), (5, 0, 2, 'Football', 1, '/news/sports/football', 1), (6, 0, 0, 'Archive', 3, '/archive', 0)
GO
INSERT INTO {databaseOwner}[{objectQualifier}LanraVexnews_Articles]
    ([ArticleID], [PortalID], [Title], [AuthorID], [ArticleViews], [ActiveStartDate], [IsEvent], [EventDate], [EventActiveEndDate], [RecurringID], [TitleLink], [DetailType], [DetailTypeData])
VALUES (1, 0, 'Election results', 2, 50, '2026-11-01 08:00:00', 0, NULL, NULL, NULL, '/news/election-results', 'Article', ''),
       (2, 0, 'Cup final report', 3, 120, '2026-11-20 18:00:00', 0, NULL, NULL, NULL, '/news/cup-final', 'Article', ''),
       (3, 0, 'Club news', 2, 10, '2026-12-01 09:00:00', 0, NULL, NULL, NULL, '/news/club-news', 'Link', 'https://example.org/club'),
       (4, 0, 'Winter fair', 2, 5, '2026-12-01 09:00:00', 1, '2099-01-10 10:00:00', '2099-01-12 18:00:00', 1, '/events/winter-fair', 'Article', ''),
       (5, 0, 'Autumn fair', 3, 7, '2026-09-01 09:00:00', 1, '2026-10-01 10:00:00', '2026-10-02 18:00:00', NULL, '/events/autumn-fair', 'Article', '')
GO
INSERT INTO {databaseOwner}[{objectQualifier}LanraVexnews_ArticleCategories] ([ArticleID], [CategoryID])
VALUES (1, 3), (2, 5), (2, 2), (3, 2), (4, 4), (5, 4)
GO
