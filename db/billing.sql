-- The billing database (the program's database name + "_billing"); db/start.sh loads it.

-- Medicaid eligibility checks of members (GHP.Eligibility)
create table eligibility (
  id int unsigned not null auto_increment primary key,
  medicaid varchar(32) not null, eligible tinyint(1) not null default 0, date datetime, provider_name varchar(128)
);
