-- The billing database (the program's database name + "_billing"); db/start.sh loads it.

-- Medicaid eligibility checks of members (GHP.Eligibility)
create table eligibility (
  id int unsigned not null auto_increment primary key,
  medicaid varchar(32) not null, eligible tinyint(1) not null default 0, date datetime, provider_name varchar(128)
);

-- Claims as the web robot reads them from the portal (SYRETIA.CALSAVIA.Claim, SYRETIAClaim): a
-- negative amount is a void; billed is the amount billed, radate the remittance (payment) date
create table vicnclaims (
  id int unsigned not null auto_increment primary key,
  provider varchar(32), tcn bigint unsigned not null default 0, member varchar(32),
  startDate datetime, throughDate datetime, status varchar(32), amount float not null default 0,
  billed float not null default 0, radate datetime, daterecord datetime, key (startDate)
);

-- The web robot's queue (WebRobotRequest.CreateTask): task is the request XML; status 0 waits, 1 done
create table tasks (
  id int unsigned not null auto_increment primary key,
  provider varchar(32), task text, sort int not null default 0, status int not null default 0
);

-- Distances between two addresses (DistanceRequest.Save, on the robot's side)
create table distances (
  address1 varchar(255), address2 varchar(255), distance varchar(32)
);
