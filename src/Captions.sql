CREATE TABLE Captions (CaptionID INTEGER, LanguageID INTEGER, Description TEXT);
