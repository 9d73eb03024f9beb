-- The game's content database (GameParameters.dbName, data.dat), in its plainest working form.
-- The build copies this file next to the game; the start turns it into StreamingAssets/data.dat.
PRAGMA user_version = 1;

CREATE TABLE Languages (Code TEXT PRIMARY KEY, Language TEXT NOT NULL, Label TEXT NOT NULL, Active INTEGER NOT NULL DEFAULT 1);
INSERT INTO Languages VALUES ('en', 'English', 'English', 1);
INSERT INTO Languages VALUES ('fr', 'French', 'Français', 1);

CREATE TABLE Strings (key TEXT PRIMARY KEY, en TEXT NOT NULL, fr TEXT NOT NULL);
INSERT INTO Strings VALUES ('ASKLATER', 'Ask me later', 'Plus tard');
INSERT INTO Strings VALUES ('BUILD', 'BUILD', 'VERSION');
INSERT INTO Strings VALUES ('CANCEL', 'Cancel', 'Annuler');
INSERT INTO Strings VALUES ('CHARLEVEL', 'Level', 'Niveau');
INSERT INTO Strings VALUES ('CODEISINVALID', 'The code {0} is not valid.', 'Le code {0} n''est pas valide.');
INSERT INTO Strings VALUES ('CONFIRMFIRSTRESTORE', 'A saved game with more progress was found. Restore it?', 'Une partie plus avancée a été trouvée. La restaurer ?');
INSERT INTO Strings VALUES ('CONFIRMRESTORE', 'Restore your saved game?', 'Restaurer votre partie ?');
INSERT INTO Strings VALUES ('DATA', 'DATA', 'DONNÉES');
INSERT INTO Strings VALUES ('DOWNLOADUPDATE', 'A new version is available. Download it now?', 'Une nouvelle version est disponible. La télécharger ?');
INSERT INTO Strings VALUES ('ERRORSUPPORT', 'Something went wrong. Please contact support.', 'Une erreur est survenue. Contactez le support.');
INSERT INTO Strings VALUES ('EXIT', 'Exit', 'Quitter');
INSERT INTO Strings VALUES ('EXITTEXT', 'Leave the game?', 'Quitter le jeu ?');
INSERT INTO Strings VALUES ('FBLOGOUTSUCCESSFUL', 'You are logged out of Facebook.', 'Vous êtes déconnecté de Facebook.');
INSERT INTO Strings VALUES ('GOOGLEPLAY', 'Google Play', 'Google Play');
INSERT INTO Strings VALUES ('HAVEREVIVES', 'You have {0} revives. Use {1} of them to continue? {2}', 'Vous avez {0} vies. En utiliser {1} pour continuer ? {2}');
INSERT INTO Strings VALUES ('LANGUAGESWITCH', 'Switch to {0}?', 'Passer en {0} ?');
INSERT INTO Strings VALUES ('LATER', 'Later', 'Plus tard');
INSERT INTO Strings VALUES ('LOADING', 'Loading...', 'Chargement...');
INSERT INTO Strings VALUES ('LOGGEDINTOPLAYSERVICES', 'Signed in to game services.', 'Connecté aux services de jeu.');
INSERT INTO Strings VALUES ('LOGGEDOUTOFPLAYSERVICES', 'Signed out of game services.', 'Déconnecté des services de jeu.');
INSERT INTO Strings VALUES ('LOGIN', 'Log in', 'Connexion');
INSERT INTO Strings VALUES ('LOGOUT', 'Log out', 'Déconnexion');
INSERT INTO Strings VALUES ('MUSTBELOGGEDIN', 'You must be logged in to {0}.', 'Vous devez être connecté à {0}.');
INSERT INTO Strings VALUES ('NO', 'No', 'Non');
INSERT INTO Strings VALUES ('NOMOREREVIVES', 'No more revives available.', 'Plus de vies disponibles.');
INSERT INTO Strings VALUES ('NOREVIVESNOW', 'No revives right now.', 'Pas de vies pour le moment.');
INSERT INTO Strings VALUES ('NOSTAMINA', 'You are out of energy.', 'Vous n''avez plus d''énergie.');
INSERT INTO Strings VALUES ('NOTHANKS', 'No thanks', 'Non merci');
INSERT INTO Strings VALUES ('NOTENOUGHSTARS', 'Not enough stars.', 'Pas assez d''étoiles.');
INSERT INTO Strings VALUES ('OFFEREXPIRED', 'This offer has expired.', 'Cette offre a expiré.');
INSERT INTO Strings VALUES ('OK', 'OK', 'OK');
INSERT INTO Strings VALUES ('PROMOCODEUSED', 'This code has already been used.', 'Ce code a déjà été utilisé.');
INSERT INTO Strings VALUES ('PROMOSUCCESS', 'You got {0} {1}!', 'Vous avez obtenu {0} {1} !');
INSERT INTO Strings VALUES ('RATENOW', 'Rate now', 'Noter');
INSERT INTO Strings VALUES ('RATETEXT', 'Enjoying the game? Please rate it!', 'Vous aimez le jeu ? Notez-le !');
INSERT INTO Strings VALUES ('REMOVEADTEXT', 'Any purchase removes the ads.', 'Tout achat supprime les publicités.');
INSERT INTO Strings VALUES ('RESTOREFAILED', 'The restore failed.', 'La restauration a échoué.');
INSERT INTO Strings VALUES ('RESTORESCORECOMPARE', 'Saved score: {0}. Your score: {1}.', 'Score sauvegardé : {0}. Votre score : {1}.');
INSERT INTO Strings VALUES ('RESTORESUCCESSFUL', 'Your game was restored.', 'Votre partie a été restaurée.');
INSERT INTO Strings VALUES ('REVIVE', 'Revive', 'Vie');
INSERT INTO Strings VALUES ('REVIVES', 'Revives', 'Vies');
INSERT INTO Strings VALUES ('SIGNINATTEMPTS', 'Could not sign in. Try again later.', 'Connexion impossible. Réessayez plus tard.');
INSERT INTO Strings VALUES ('SUGGESTREVIVES', 'Get more revives in the store?', 'Obtenir plus de vies dans la boutique ?');
INSERT INTO Strings VALUES ('SUGGESTUPGRADES', 'You can afford an upgrade. Visit the store?', 'Vous pouvez acheter une amélioration. Aller à la boutique ?');
INSERT INTO Strings VALUES ('SURPRISEMAGNET', 'A magnet!', 'Un aimant !');
INSERT INTO Strings VALUES ('SURPRISESHIELD', 'A shield!', 'Un bouclier !');
INSERT INTO Strings VALUES ('SURPRISESTARS', '100 stars!', '100 étoiles !');
INSERT INTO Strings VALUES ('UPGRADE', 'Upgrade', 'Améliorer');
INSERT INTO Strings VALUES ('YES', 'Yes', 'Oui');

CREATE TABLE FontGroups (FontGroupID INTEGER PRIMARY KEY, FontGroup TEXT);
INSERT INTO FontGroups VALUES (1, 'screen');
INSERT INTO FontGroups VALUES (2, 'title');

CREATE TABLE Fonts (FontID INTEGER PRIMARY KEY, FontGroupID INTEGER, Font TEXT, FontStyle TEXT, SizeMultiplier REAL NOT NULL DEFAULT 1, SpacingOffset INTEGER NOT NULL DEFAULT 0, LanguageCode TEXT NOT NULL, FontActive INTEGER NOT NULL DEFAULT 1);
INSERT INTO Fonts VALUES (1, 1, 'Subaccuz-Light', 'Normal', 1.0, 0, 'en', 1);
INSERT INTO Fonts VALUES (2, 2, 'Subaccuz-Regular', 'Bold', 1.2, 0, 'en', 1);
INSERT INTO Fonts VALUES (3, 1, 'Subaccuz-Light', 'Normal', 0.9, 0, 'fr', 1);
INSERT INTO Fonts VALUES (4, 2, 'Subaccuz-Regular', 'Bold', 1.1, 1, 'fr', 1);

CREATE TABLE Levels (LevelID INTEGER PRIMARY KEY, LevelFile TEXT NOT NULL UNIQUE, LevelOrder INTEGER NOT NULL, LevelActive INTEGER NOT NULL DEFAULT 1, LevelCompleted INTEGER NOT NULL DEFAULT 0);
INSERT INTO Levels VALUES (1, 'Level01', 1, 1, 0);
INSERT INTO Levels VALUES (2, 'Level02', 2, 1, 0);
INSERT INTO Levels VALUES (3, 'Level03', 3, 1, 0);
INSERT INTO Levels VALUES (4, 'Level04', 4, 0, 0);

CREATE TABLE LevelObjectives (ObjectiveID INTEGER PRIMARY KEY, LevelID INTEGER NOT NULL, Objective TEXT NOT NULL, Objective_fr TEXT NOT NULL, ObjectiveComplete INTEGER NOT NULL DEFAULT 0, LevelCompleted INTEGER NOT NULL DEFAULT 0);
INSERT INTO LevelObjectives VALUES (1, 1, 'Collect 10 stars', 'Ramasser 10 étoiles', 0, 0);
INSERT INTO LevelObjectives VALUES (2, 1, 'Score 500 points', 'Marquer 500 points', 0, 0);
INSERT INTO LevelObjectives VALUES (3, 2, 'Collect 20 stars', 'Ramasser 20 étoiles', 0, 0);
INSERT INTO LevelObjectives VALUES (4, 4, 'Take down an enemy', 'Abattre un ennemi', 0, 0);

CREATE TABLE LevelObjectiveConditions (ConditionID INTEGER PRIMARY KEY, ObjectiveID INTEGER NOT NULL, CompareFactor TEXT NOT NULL, CompareOperand TEXT NOT NULL, CompareValue INTEGER NOT NULL);
INSERT INTO LevelObjectiveConditions VALUES (1, 1, 'stars', 'GE', 10);
INSERT INTO LevelObjectiveConditions VALUES (2, 2, 'score', 'GE', 500);
INSERT INTO LevelObjectiveConditions VALUES (3, 3, 'stars', 'GE', 20);
INSERT INTO LevelObjectiveConditions VALUES (4, 4, 'enemies', 'GE', 1);

CREATE VIEW ObjectiveCompareFactors AS SELECT lo.LevelID AS LevelID, lo.ObjectiveID AS ObjectiveID, lo.ObjectiveComplete AS ObjectiveComplete, c.CompareFactor AS CompareFactor, c.CompareOperand AS CompareOperand, c.CompareValue AS CompareValue FROM LevelObjectives lo JOIN LevelObjectiveConditions c ON c.ObjectiveID = lo.ObjectiveID;

CREATE TABLE Stars (StarID INTEGER PRIMARY KEY, ConID TEXT NOT NULL, RA REAL, DEC REAL, MAG REAL NOT NULL DEFAULT 5, PlotStar INTEGER NOT NULL DEFAULT 1, StarColor INTEGER NOT NULL DEFAULT -1, LevelID INTEGER);
INSERT INTO Stars VALUES (1, 'ORI', 5.6, -1.9, 2.0, 1, -1, 1);
INSERT INTO Stars VALUES (2, 'ORI', 5.9, 7.4, 0.5, 1, -1, 2);
INSERT INTO Stars VALUES (3, 'CAS', 0.7, 56.5, 2.2, 1, -1, 3);
INSERT INTO Stars VALUES (4, 'ORI', 5.4, 6.3, 1.6, 1, -1, NULL);

CREATE VIEW LevelsAndStars AS SELECT s.StarID AS StarID, s.ConID AS ConID, s.RA AS RA, s.DEC AS DEC, s.MAG AS MAG, s.PlotStar AS PlotStar, s.StarColor AS StarColor, l.LevelID AS LevelID, l.LevelFile AS LevelFile, l.LevelCompleted AS LevelCompleted, CASE WHEN l.LevelID IS NULL THEN NULL ELSE (SELECT COUNT(*) FROM LevelObjectives o WHERE o.LevelID = l.LevelID) END AS LevelObjectives FROM Stars s LEFT JOIN Levels l ON l.LevelID = s.LevelID;

CREATE TABLE Characters (CharacterID INTEGER PRIMARY KEY, Character TEXT NOT NULL UNIQUE, CharacterName TEXT NOT NULL, CharacterName_fr TEXT NOT NULL, CharacterDescription TEXT, CharacterDescription_fr TEXT, CharacterPrice REAL NOT NULL DEFAULT 0, PaymentTypeID INTEGER NOT NULL DEFAULT 0, CharacterActive INTEGER NOT NULL DEFAULT 0, CharacterVisible INTEGER NOT NULL DEFAULT 1, CharacterOrder INTEGER NOT NULL);
INSERT INTO Characters VALUES (1, 'player00', 'Nova', 'Nova', 'The first runner.', 'La première coureuse.', 0, 0, 1, 1, 1);
INSERT INTO Characters VALUES (2, 'player01', 'Orion', 'Orion', 'Fast on his feet.', 'Rapide sur ses pieds.', 5000, 1, 0, 1, 2);

CREATE TABLE Upgrades (UpgradeID INTEGER PRIMARY KEY, UpgradeName TEXT NOT NULL, UpgradeDesc TEXT NOT NULL, UpgradeDesc_fr TEXT NOT NULL, UpgradePrice INTEGER NOT NULL, UpgradeImage TEXT, PaymentTypeID INTEGER NOT NULL DEFAULT 1, UpgradeActive INTEGER NOT NULL DEFAULT 1, Upgraded INTEGER NOT NULL DEFAULT 0, UpgradeCharacterLevel INTEGER NOT NULL DEFAULT 1, UpgradeValue INTEGER NOT NULL, UpgradeType TEXT NOT NULL DEFAULT 'seconds', UpgradePrefab TEXT NOT NULL);
INSERT INTO Upgrades VALUES (1, 'Shield', 'Shield lasts 6 seconds', 'Bouclier de 6 secondes', 500, 'Shield', 1, 1, 0, 1, 6, 'seconds', 'UpgradeItem');
INSERT INTO Upgrades VALUES (2, 'Shield', 'Shield lasts 7 seconds', 'Bouclier de 7 secondes', 1000, 'Shield', 1, 1, 0, 1, 7, 'seconds', 'UpgradeItem');
INSERT INTO Upgrades VALUES (3, 'Magnet', 'Magnet lasts 8 seconds', 'Aimant de 8 secondes', 800, 'Magnet', 1, 1, 0, 1, 8, 'seconds', 'UpgradeItem');
-- The last tier of each upgrade (a negative price, a value past the others so that it comes last): shown as maxed
-- once the tiers before it are bought.
INSERT INTO Upgrades VALUES (4, 'Shield', 'Shield lasts 7 seconds', 'Bouclier de 7 secondes', -1, 'Shield', 1, 1, 0, 1, 99, 'seconds', 'UpgradeItem');
INSERT INTO Upgrades VALUES (5, 'Magnet', 'Magnet lasts 8 seconds', 'Aimant de 8 secondes', -1, 'Magnet', 1, 1, 0, 1, 99, 'seconds', 'UpgradeItem');

CREATE TABLE Products (ItemID INTEGER PRIMARY KEY, ProductID TEXT NOT NULL, AltProductID1 TEXT, ItemName TEXT NOT NULL, ItemName_fr TEXT NOT NULL, ItemDescription TEXT, ItemDescription_fr TEXT, ItemSpecialText TEXT, ItemSpecialText_fr TEXT, ItemImage TEXT, ItemPrice REAL NOT NULL, ItemValue INTEGER NOT NULL, ItemOnSale INTEGER NOT NULL DEFAULT 0, ItemSalePrice REAL, PaymentTypeID INTEGER NOT NULL, ItemActive INTEGER NOT NULL DEFAULT 1, ItemOrder INTEGER NOT NULL, ItemPrefab TEXT NOT NULL, ItemLimitedCount INTEGER NOT NULL DEFAULT 0);
INSERT INTO Products VALUES (1, 'shield_pack', NULL, 'Shield pack', 'Lot de boucliers', 'Shield', 'Shield', NULL, NULL, 'Shield', 300, 3, 0, NULL, 1, 1, 1, 'PowerupItem', 0);
INSERT INTO Products VALUES (2, 'revive_pack_stars', NULL, '5 Revives', '5 vies', 'Revives', 'Vies', NULL, NULL, 'Revive', 400, 5, 0, NULL, 1, 1, 2, 'OtherItem', 0);
INSERT INTO Products VALUES (3, 'stars_10000', NULL, '10000 Stars', '10000 étoiles', 'Stars', 'Étoiles', 'Best value', 'Meilleur prix', 'Stars', 1.99, 10000, 0, NULL, 2, 1, 3, 'OtherItem', 0);
INSERT INTO Products VALUES (4, 'revive_pack_small', NULL, '3 Revives', '3 vies', 'Revives', 'Vies', NULL, NULL, 'Revive', 0.99, 3, 0, NULL, 2, 1, 4, 'OtherItem', 0);
INSERT INTO Products VALUES (5, 'starter_bundle', NULL, 'Starter bundle', 'Lot de départ', 'Starter bundle', 'Lot de départ', NULL, NULL, 'Bundle', 2.99, 1, 0, NULL, 2, 1, 5, 'BundleItem', 1);
INSERT INTO Products VALUES (6, 'star_doubler', NULL, 'Star doubler', 'Doubleur d''étoiles', 'Doubles the stars', 'Double les étoiles', NULL, NULL, 'Doubler', 2.99, 2, 0, NULL, 2, 1, 6, 'OtherItem', 1);
INSERT INTO Products VALUES (7, 'remove_ads', NULL, 'No ads', 'Sans publicités', 'Removes the ads', 'Supprime les publicités', NULL, NULL, 'NoAds', 1.99, 1, 0, NULL, 2, 1, 7, 'OtherItem', 1);

CREATE TABLE Bundles (BundleID INTEGER PRIMARY KEY, ProductItemID INTEGER NOT NULL, ItemIncluded INTEGER NOT NULL DEFAULT 1, CharacterLevel INTEGER NOT NULL DEFAULT 1, IncludedCount INTEGER NOT NULL, ItemImage TEXT NOT NULL);
INSERT INTO Bundles VALUES (1, 5, 1, 1, 5000, 'Stars');
INSERT INTO Bundles VALUES (2, 5, 1, 1, 5, 'Revive');

CREATE TABLE Transactions (TransactionID INTEGER PRIMARY KEY, ItemTypeID INTEGER NOT NULL, ItemID INTEGER NOT NULL);

CREATE TABLE Tips (TipID INTEGER PRIMARY KEY, Tip TEXT NOT NULL, Tip_fr TEXT NOT NULL, TipMinLevelID INTEGER NOT NULL DEFAULT 0, TipMinCharLevel INTEGER NOT NULL DEFAULT 0, TipActive INTEGER NOT NULL DEFAULT 1);
INSERT INTO Tips VALUES (1, 'Swipe up to jump.', 'Glissez vers le haut pour sauter.', 0, 0, 1);
INSERT INTO Tips VALUES (2, 'Swipe down to slide.', 'Glissez vers le bas pour glisser.', 0, 0, 1);

CREATE TABLE Promos (PromoCode TEXT PRIMARY KEY, PromoData TEXT NOT NULL, PromoUsed INTEGER NOT NULL DEFAULT 0, PromoActive INTEGER NOT NULL DEFAULT 1);
-- ORIONFREE unlocks the character player01; SKIPTWO completes the levels up to Level02 (StringCipher, the game's pass phrase).
INSERT INTO Promos VALUES ('PfHdN4/5ebb2gdXWnmvNRw==', 'YVq0snYBTuIEj/ihN+gANxl+/VZKtHq5E+5kaFz6z7cozQaa9WNFVEmLKPynpsqn', 0, 1);
INSERT INTO Promos VALUES ('v5wsXLjNFybN33Nr6/jHBA==', '0G5SMSubm31Ifyq1fIe3faGfJEN26mvONqi//b2XLr3BM+r0lQJdf+9WzYrYQTPj', 0, 1);
